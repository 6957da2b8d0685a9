/*
 * Interfaces only: a loader fed a path hands out an II18nResourceSet per CultureInfo plus a string
 * map from GetFollowTags, and a set returns a string by name, optionally given a long n.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Common.I18n
{
    /// <summary>
    /// 国际化资源集
    /// </summary>
    public interface II18nResourceSet
    {
        string A(string name, bool skipParents);

        string A(string name, bool skipParents, long n);
    }

    /// <summary>
    /// 国际化资源集加载器
    /// </summary>
    public interface II18nResourceSetLoader
    {
        string Path { get; }

        void Load(string path);

        II18nResourceSet GetStrings(CultureInfo culture);

        IDictionary<string, string> GetFollowTags();
    }
}
