/*
 * Root of parsed INI data, with typed reads of its values.
 */
namespace Common.Serialization
{
    using System;

    [Serializable]
    public sealed class IniDictionary : DecodedDictionary
    {
        public IniDictionary() : this(false)
        {
        }

        public IniDictionary(bool ignoreCase) : base(ignoreCase)
        {
        }

        /// <summary>
        /// Convert.ChangeType does the conversion, so a stored "8080" reads as 8080 through
        /// GetValue&lt;int&gt;.
        /// </summary>
        public T GetValue<T>(string key)
        {
            return (T) Convert.ChangeType(base[key], typeof(T));
        }
    }
}
