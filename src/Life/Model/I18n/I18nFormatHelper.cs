using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Life.Model.I18n
{

    internal static partial class I18nFormatHelper
    {

        internal const char PlaceholderFunctionSeparator = '|';

        internal const string ParamPlaceholder = "{0}";

        private static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<string>> subTagsCache;

        /// <summary>
        /// The locker object for cache in process.
        /// </summary>
        private static readonly object subTagsCacheLocker;

        /// <summary>
        /// The RegularExpressions for getting subtags out of a pattern.
        /// </summary>
        private static readonly Regex regexSubTags;

        /// <summary>
        /// The RegularExpressions for getting placeholders out of a pattern.
        /// </summary>
        private static readonly Regex regexPlaceholders;

        /// <summary>
        /// Initializes static members of the <see cref="I18nFormatHelper"/> class.
        /// </summary>
        static I18nFormatHelper()
        {
            subTagsCache = new Dictionary<string, ICollection<string>>();
            subTagsCacheLocker = new object();

            // The leading group matches a backslash, the start of the text, or any other
            // character, so a tag right after a backslash is still matched. That group is group 1,
            // which puts the tag name at index 2.
            regexSubTags = new Regex(@"(\\|^|[^\\])" + I18nPlaceholders.OpenSubTag + @"(?<subtag>\w+)" + I18nPlaceholders.CloseSubTag, RegexOptions.IgnoreCase);

            // Built the same way as the subtag regex, so the placeholder name is group 2 and the
            // character before the open tag is group 1.
            regexPlaceholders = new Regex(@"(\\|^|[^\\])" + I18nPlaceholders.OpenTag + @"(?<placeholder>\w+)" + I18nPlaceholders.CloseTag, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Gets the value of a placeholder as a number.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <returns>The value of the placeholder, or 0 if there is none.</returns>
        internal static long GetPlaceholderValue(string key, I18nPlaceholders placeholders)
        {
            if (placeholders != null)
            {
                object value = placeholders.Value(key);

                if (value != null)
                {
                    // Convert.ToInt64 throws when the value is not numeric, and the exception is
                    // passed on to the caller.
                    return Convert.ToInt64(value);
                }
            }

            return 0;
        }

        /// <summary>
        /// Gets a 64-bit FNV-1a hash of the key and of every placeholder's name and value.
        /// </summary>
        internal static long Get64BitHashCode(string key, I18nPlaceholders placeholders)
        {
            ulong hash = 14695981039346656037UL;
            foreach (char c in key + string.Concat(System.Linq.Enumerable.Select(System.Linq.Enumerable.OrderBy(placeholders, p => p.Key, StringComparer.Ordinal), p => p.Key + "=" + p.Value + ";")))
            {
                hash = (hash ^ c) * 1099511628211UL;
            }
            return (long)hash;
        }

        /// <summary>
        /// Gets all the subtags in a pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <returns>A collection of all the subtags.</returns>
        internal static ICollection<string> GetSubTags(ref string pattern)
        {
            // synchronize the process of getting subtags
            lock (subTagsCacheLocker)
            {
                // first check if the pattern is in cache
                if (!subTagsCache.ContainsKey(pattern))
                {
                    // so not: do the getting process using RegularExpressions
                    MatchCollection mc = regexSubTags.Matches(pattern);
                    // The results are cached per pattern text under the lock, so the regex runs
                    // once for each distinct pattern for the life of the process.
                    int count = mc.Count;
                    string[] tags = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        // Group 2 is the named subtag group, because the prefix group before it is
                        // group 1.
                        tags.SetValue(mc[i].Groups[2].Value, i);
                    }

                    // store in cache
                    subTagsCache.Add(pattern, tags);

                    // return the subtags as an array of Strings
                    return tags;
                }

                // it's in cache, so return the value from there
                return subTagsCache[pattern];
            }
        }

        /// <summary>
        /// Formats a String with the given placeholder<see cref="Func"/>s.
        /// </summary>
        /// <param name="s">The string to format.</param>
        /// <param name="getPlaceholderValueFuncs">The get placeholder value <see cref="Func"/>s.</param>
        /// <returns>The formatted string.</returns>
        internal static StringBuilder FormatString(string s, params Func<string, string, string>[] getPlaceholderValueFuncs)
        {
            int start = 0;
            StringBuilder sb = new StringBuilder();

            foreach (Match m in regexPlaceholders.Matches(s))
            {
                Group mg = m.Groups[2];
                string placeholder, funcName;

                // A name such as "count|plural" is split at the first separator into placeholder
                // "count" and function "plural"; when there is no separator, the function name is
                // empty.
                int d = mg.Value.IndexOf(PlaceholderFunctionSeparator);

                // determine all the bounds for the replacement
                int cut = mg.Index - start - 1;
                sb.Append(s.Substring(start, cut));
                if (d == -1)
                {
                    placeholder = mg.Value;
                    funcName = string.Empty;
                }
                else
                {
                    placeholder = mg.Value.Substring(0, d);
                    funcName = mg.Value.Substring(d + 1);
                }
                // The next copy starts just past the one-character close tag.
                start = mg.Index + mg.Length + 1;

                // invoke the custom function that's used to retrieve the placeholder value
                // if the function returns null try the next function
                // if there isn't another function left it's not a valid placeholder at all
                string value = null;
                // The functions are tried in order, and the first non-null result wins.
                for (int i = 0; i < getPlaceholderValueFuncs.Length; i++)
                {
                    value = getPlaceholderValueFuncs[i](placeholder, funcName);

                    if (value != null)
                    {
                        sb.Append(value);
                        break;
                    }
                }

                // if all didn't work out keep the placeholders as they were before
                if (value == null)
                {
                    // When no function gives a value, the match is appended without its leading
                    // character, which has already been copied.
                    sb.Append(m.Value.Substring(m.Groups[1].Length));
                }
            }

            // Appends the text after the last placeholder. With no matches, start stays at 0 and
            // the whole string is copied.
            if (start < s.Length)
            {
                sb.Append(s.Substring(start));
            }

            return sb;
        }

        /// <summary>
        /// Formats a string with the given provider.
        /// </summary>
        /// <param name="s">The string to format.</param>
        /// <param name="format">The format.</param>
        /// <param name="translator">The translator.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="provider">The provider.</param>
        /// <returns>The formatted string.</returns>
        internal static string FormatString(string s, string format, I18nManager translator, I18nPlaceholders placeholders, IFormatProvider provider)
        {
            I18nExpression expression = new I18nExpression(placeholders, translator);
            // The text is first evaluated as an expression. An empty or failed evaluation gives an
            // empty string, never null.
            object result = expression.Parse(s);

            try
            {
                string temp = result.ToString();
                // Whole-number results become a long so that numeric format strings apply.
                // Anything else, including the empty string, stays as text.
                long value = long.Parse(temp);

                result = value;
            }
            catch (Exception)
            {
                // don't parse it to a number
            }

            return FormatString(result, format, translator, placeholders, provider);
        }

        /// <summary>
        /// Formats an object with the given provider.
        /// </summary>
        /// <param name="o">The object to format.</param>
        /// <param name="format">The format.</param>
        /// <param name="translator">The translator.</param>
        /// <param name="placeholders">The placeholders.</param>
        /// <param name="provider">The provider.</param>
        /// <returns>The formatted object.</returns>
        internal static string FormatString(object o, string format, I18nManager translator, I18nPlaceholders placeholders, IFormatProvider provider)
        {
            string s = null;

            // for getting the value to the i18n-translateable
            // placeholder the object and format provider is needed
            I18nPlaceholderObject po = o as I18nPlaceholderObject;
            if (po != null)
            {
                // The placeholder object is replaced by its resolved value before it is formatted.
                o = po.Value(translator, placeholders);
            }

            // when there is an object at all the ToString() function should be called, either with a given format or not
            if (o != null)
            {
                s = string.Empty;
                // With no format the plain ToString is used; otherwise the value goes through a
                // composite format such as "{0:N0}" with the provider. A null object returns null.
                if (string.IsNullOrEmpty(format))
                {
                    s = o.ToString();
                }
                else
                {
                    return string.Format(provider, "{0:" + format + "}", o);
                }
            }

            return s;
        }
    }
}
