namespace Common.Utility
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Type names without assembly version, culture and key, so they resolve against whatever
    /// build of the assembly is loaded.
    /// </summary>
    public static class AssemblyHelper
    {
        public static IEnumerable<Assembly> ScriptAssemblies
        {
            get { return AppDomain.CurrentDomain.GetAssemblies(); }
        }

        public static string FixAssemblyName(string name)
        {
            return Regex.Replace(name, @",\s*(Version|Culture|PublicKeyToken)=[^,\]]*", string.Empty);
        }

        public static string GetTypeName(Type type)
        {
            return FixAssemblyName(type.AssemblyQualifiedName);
        }
    }
}
