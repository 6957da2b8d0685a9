using Common.Collection;
using Common.Diagnostics;
using Common.I18n;
using Common.Linq;
using Common.Serialization;
using Life.Model.I18n;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Life.Model
{
    /// <summary>
    /// Handles internationalization. You need to create an instance of this class to use it.<br />
    /// By default the fallback locale is set to English ("en") and the one of the device/app is used,
    /// so if you want to change these settings do it at the start of your project. If you don't change them,
    /// en locale will be used until you add supported locales via <code>AddLocales</code> and use
    /// <code>SetLocale</code> to set the one to use.<br /><br />
    /// </summary>
    public sealed class I18nManager
    {
        private const string ResourceLoaderName = "Loader01";

        private const string OpenSubtag = "{{";
        private const string CloseSubtag = "}}";

        private const string DefaultStringFormat = "[\u000B{0}]";

        /// <summary>
        /// Global placeholders
        /// </summary>
        public I18nPlaceholders Placeholders
        {
            get;
            private set;
        }

        /// <summary>
        /// Fallback locale
        /// </summary>
        public static string FallbackLocale = "en";

        /// <summary>
        /// Resource Manager
        /// </summary>
        private readonly I18nResourceManager resourceManager;

        /// <summary>
        /// Format provider for I18n
        /// </summary>
        private readonly I18nFormatProvider formatProvider;

        /// <summary>
        /// Country ID
        /// </summary>
        private string country;

        /// <summary>
        /// Country ID
        /// </summary>
        public string Country
        {
            get { return this.country; }
        }

        /// <summary>
        /// Current culture
        /// </summary>
        private CultureInfo culture;

        /// <summary>
        /// Current language
        /// </summary>
        public string Lang
        {
            get { return this.culture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// Supported locales
        /// </summary>
        private IList<string> supportedLocales = new string[] { };

        /// <summary>
        /// Supported locales
        /// </summary>
        public IList<string> Locales
        {
            get { return this.supportedLocales; }
        }

        /// <summary>
        /// Add a new formatter
        /// </summary>
        /// <param name="formatter">Formatter to add</param>
        public void AddFormatter(I18nFormatterBase formatter)
        {
            if (!this.formatProvider.Formatters.ContainsKey(formatter.Pattern))
            {
                this.formatProvider.Formatters.Add(formatter.Pattern, formatter);
            }
        }

        /// <summary>
        /// Remove previously added formatter
        /// </summary>
        /// <param name="formatterId">ID of the formatter to remove</param>
        public void RemoveFormatter(string formatterId)
        {
            this.formatProvider.Formatters.Remove(formatterId);
        }

        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="loaders">Loaders to collect translations</param>
        public I18nManager(params II18nResourceSetLoader[] loaders)
        {
            this.resourceManager = new I18nResourceManager();
            foreach (II18nResourceSetLoader loader in loaders)
            {
                this.resourceManager.AddLoader(loader, loader.GetType().Name);
            }
            this.formatProvider = new I18nFormatProvider();
            this.Placeholders = new I18nPlaceholders(256);
            this.SetLocale(FallbackLocale);
        }

        /// <summary>
        /// Add supported locales - Should be all locales which you will use on your project.
        /// I18nManager will use just one of them at a time.
        /// </summary>
        /// <param name="locales">
        /// List of locales which will be supported.
        /// </param>
        public void AddLocales(params string[] locales)
        {
            this.supportedLocales = locales;
        }

        /// <summary>
        /// Sets the desired locale to be used.
        /// A language always needs to be defined before using this manager, so if you don't set it,
        /// the fallback language will be automatically used.
        /// </summary>
        /// <param name="locale">The locale prefix to use - ex: "it", "it-IT". <br />
        /// Translations will be chosen based upon the locale that is matched with
        /// one of the supported ones. If not matched, the fallback locale will be used.<br />
        /// If the wanted culture uses a different language symbol than the current one,
        /// cache will be reset.</param>
        /// <returns>The actual locale used</returns>
        public string SetLocale(string locale)
        {
            // Starts from the fallback so an unmatched or failing locale still ends on a usable
            // value; an empty supported list always yields the fallback.
            string localeUsed = FallbackLocale;
            try
            {
                // Iterate through supported locales
                foreach (string l in this.supportedLocales)
                {
                    // Use the exact same locale
                    if (String.Compare(l, locale, true) == 0)
                    {
                        // An exact, case-insensitive match wins at once and ends the scan, keeping
                        // the caller's own spelling.
                        localeUsed = locale;
                        break;
                    }

                    // Use a locale the given one starts with, ignoring case
                    if (locale.StartsWith(l, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A prefix match does not stop the loop, so the last matching entry in the
                        // supported list wins; with "it" and "it-IT" listed, "it-IT-x" picks
                        // whichever comes later.
                        localeUsed = l;
                    }
                }

                // Can throw for an unknown name; the exception is swallowed below and the finally
                // block repairs the state.
                CultureInfo newCulture = CultureInfo.GetCultureInfo(localeUsed);
                // The cache is reset only when the two-letter language changes, so moving from
                // "en-US" to "en-GB" keeps cached strings. On the first call culture is still null
                // and nothing is reset.
                if (this.culture != null
                    && String.Compare(newCulture.TwoLetterISOLanguageName, this.culture.TwoLetterISOLanguageName, false) != 0)
                {
                    // If language has changed, clear cache
                    this.resourceManager.ResetCache();
                }

                this.culture = newCulture;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The fallback is used when GetCultureInfo threw before any culture was set.
                if (this.culture == null)
                {
                    localeUsed = FallbackLocale;
                    this.culture = CultureInfo.GetCultureInfo(localeUsed);
                }
                this.formatProvider.Provider = this.culture;
                // Takes everything after the language and dash as the country, e.g. "it-IT" gives
                // "IT"; names of three characters or fewer give an empty country.
                this.country = this.culture.Name.Length > 3 ? this.culture.Name.Substring(3) : string.Empty;
            }

            // May differ from the requested locale: it is the caller's text on an exact match, a
            // supported prefix, or the fallback.
            return localeUsed;
        }

        /// <summary>
        /// 返回一个可用语言列表
        /// </summary>
        /// <param name="localeUsed"></param>
        /// <returns></returns>
        public IList<string> SupportedLocales(string localeUsed, int max = 100)
        {
            // The chain always starts with the given locale, even if it has no entry in the
            // resource set.
            var lst = new List<string>();
            var tmpLocaleUsed = localeUsed;
            int cnt = 0;
            do
            {
                lst.Add(tmpLocaleUsed);
            } while (cnt++ < max && this.TryFallbackLocal(tmpLocaleUsed, out tmpLocaleUsed));
            return lst;
        }

        /// <summary>
        /// 尝试使用fallback，如果发生了fallback返回true
        /// </summary>
        /// <param name="currentLocale"></param>
        /// <param name="fallbackLocale"></param>
        /// <returns></returns>
        private bool TryFallbackLocal(string currentLocale, out string fallbackLocale)
        {
            var dict = this.resourceManager.GetResourceSet();
            if (dict.TryGetValue(currentLocale, out fallbackLocale))
            {
                return true;
            }
            // On a miss the out value is forced to empty rather than left as whatever TryGetValue
            // wrote.
            fallbackLocale = string.Empty;
            return false;
        }

        /// <summary>
        /// Translates the given ID
        /// </summary>
        /// <param name="id">Translation ID to use</param>
        /// <returns>A String containing the translated text, or id surrounded with square parentheses if no translation exists</returns>
        public string GetValue(string id)
        {
            return Format(id, I18nPlaceholders.Empty);
        }
        /// <summary>
        /// Translates the given ID
        /// </summary>
        /// <param name="id">Translation ID to use</param>
        /// <param name="instancePlaceholders">Object holding placeholders for text formatting</param>
        /// <returns>A String containing the translated text, or id surrounded with square parentheses if no translation exists</returns>
        public string Format(string id, I18nPlaceholders instancePlaceholders)
        {
            // Instance placeholders are copied first and globals second, so on a shared key the
            // global value overwrites the instance one.
            I18nPlaceholders mergedPlaceholders = new I18nPlaceholders(instancePlaceholders, this.Placeholders);

            StringBuilder resultSb = new StringBuilder();
            Format(id, mergedPlaceholders, resultSb);

            // Runs after all nested keys are expanded, so format tokens coming from embedded texts
            // are also processed.
            StringBuilder finalSb = I18nFormatHelper.FormatString(
                resultSb.ToString(),
                new Func<string, string, string>((key, format) => I18nFormatHelper.FormatString(key, format, this, mergedPlaceholders, this.formatProvider)));

            return finalSb.ToString();
        }


        /// <summary>
        /// <pre>interpolation = message +? embededKeys?</pre>
        /// </summary>
        /// <param name="id"></param>
        /// <param name="mergedPlaceholders"></param>
        /// <param name="sb"></param>
        private void Format(
            string id,
            I18nPlaceholders mergedPlaceholders,
            StringBuilder sb)
        {
            string msg = string.Empty;
            // With null placeholders nothing is looked up and only the existing builder content is
            // scanned for nested keys.
            if (mergedPlaceholders != null)
            {
                // The hash covers the id plus the placeholders, so the same id with different
                // placeholder values gets a different cache key.
                long localeCrc64 = I18nFormatHelper.Get64BitHashCode(id + ":", mergedPlaceholders);
                msg = this.resourceManager.GetString(this.culture, id, localeCrc64);
                sb = sb.Append(msg);
            }
            ReplaceSequence(sb, mergedPlaceholders);
        }
        /// <summary>
        /// Method that manages the replacement of all {} sequences
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="mergedPlaceholders"></param>
        private void ReplaceSequence(StringBuilder sb, I18nPlaceholders mergedPlaceholders)
        {
            string content = sb.ToString();
            // Each nested key is translated on its own and replaced at every occurrence; a key
            // whose text refers back to itself recurses without limit.
            var elements = I18nFormatHelper.GetSubTags(ref content);
            foreach (string id in elements)
            {
                StringBuilder innerSb = new StringBuilder();
                Format(id, mergedPlaceholders, innerSb);
                sb = sb.Replace(I18nPlaceholders.OpenSubTag + id + I18nPlaceholders.CloseSubTag, innerSb.ToString());
            }
        }
        /// <summary>
        /// Translates the given ID without parameters - Use only for simple untagged text
        /// </summary>
        /// <param name="id">Translation ID to use</param>
        /// <returns>A String containing the translated text, or a default String (id surrounded with square parentheses) if no translation exists</returns>
        public string GetValueSimple(string id)
        {
            return this.resourceManager.GetString(this.culture, id);
        }

        /// <summary>
        /// Translates the given ID aggregating strings and embedded keys - Cannot handle params inside packaged keys.
        /// </summary>
        /// <param name="id">Translation ID to use</param>
        /// <param name="longValue">Long value to use</param>
        /// <returns>A String containing the translated text, or a default String (id surrounded with square parentheses) if no translation exists</returns>
        public string GetValue(string id, long longValue)
        {
            string str = this.resourceManager.GetString(this.culture, id, longValue);
            // string.Format runs only when the parameter placeholder is present, so plain texts
            // with stray braces do not throw.
            if (0 <= str.IndexOf(I18nFormatHelper.ParamPlaceholder))
            {
                return string.Format(str, longValue);
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// Translates the given ID aggregating strings and embedded keys - Cannot handle params inside packaged keys.
        /// </summary>
        /// <param name="id">Translation ID to use</param>
        /// <param name="intValue">Int value to use</param>
        /// <returns>A String containing the translated text, or a default String (id surrounded with square parentheses) if no translation exists</returns>
        public string GetValue(string id, int intValue)
        {
            // Widened to long so all numeric overloads share one lookup and cache path.
            return this.GetValue(id, (long)intValue);
        }

        /// <summary>
        /// Translates the given ID aggregating strings and embedded keys - Cannot handle params inside packaged keys.
        /// </summary>
        /// <param name="id">Translation ID to use</param>
        /// <param name="intValue">Int value to use (uint without sign)</param>
        /// <returns>A String containing the translated text, or a default String (id surrounded with square parentheses) if no translation exists</returns>
        public string GetValue(string id, uint intValue)
        {
            // Every uint fits in a long, so large unsigned values are not wrapped to negatives.
            return this.GetValue(id, (long)intValue);
        }

        public string B(string id) { return GetValue(id); }
        public string b(string id) { return GetValueSimple(id); }
        public string A(string id, I18nPlaceholders placeholders) { return Format(id, placeholders); }
        public string GetText(string id, I18nPlaceholders placeholders) { return Format(id, placeholders); }
        public string GetFormatted(string id, I18nPlaceholders placeholders) { return Format(id, placeholders); }
        public string Get(string id) { return GetValue(id); }
        public I18nPlaceholders WorldParameters { get { return this.Placeholders; } }

        private readonly List<Life.Unity.View.UnityUIViewComponentBase> replacementListeners = new List<Life.Unity.View.UnityUIViewComponentBase>();

        public void AddReplacementListener(Life.Unity.View.UnityUIViewComponentBase listener) { this.replacementListeners.Add(listener); }

        public void RemoveReplacementListener(Life.Unity.View.UnityUIViewComponentBase listener) { this.replacementListeners.Remove(listener); }

        /// <summary>
        /// Returns TRUE if a translation exists for the given ID - Embedded keys extraction excluded
        /// </summary>
        /// <param name="id">Translation ID to check</param>
        public bool Exists(string id)
        {
            return this.resourceManager.ContainsKey(this.culture, id);
        }
    }

    public static class I18nPlaceholderExtensions
    {
        public static I18nPlaceholderObject ToI18nPlaceholder(this object obj, Func<object, object> callback = null)
        {
            return new I18nPlaceholderObject(obj, callback);
        }

        public static I18nPlaceholderObject A(object obj, Func<object, object> callback) { return ToI18nPlaceholder(obj, callback); }

        public static I18nPlaceholderObject ToPlaceholder(object obj, Func<object, object> callback) { return ToI18nPlaceholder(obj, callback); }

        public static I18nPlaceholderObject ToPlaceholderValue(object obj, Func<object, object> callback) { return ToI18nPlaceholder(obj, callback); }

        public static I18nPlaceholderObject AsI18nKey(object obj, Func<object, object> callback) { return ToI18nPlaceholder(obj, callback); }

        public static I18nPlaceholderObject ToLocalizedCountString(this string key) { return ToI18nPlaceholder(key); }

        [Obsolete("Use ToI18nPlaceholder(this object obj, Func<I18nPlaceholderObject, object> callback, object[] parameters)")]
        public static I18nPlaceholderObject ToI18nPlaceholder(this object obj, Func<object, object[], object> callback, object[] parameters)
        {
            return new I18nPlaceholderObject(obj, callback, parameters);
        }
    }

    /// <summary>
    /// This object can be placed into an I18nPlaceholders object, to enable auto callback when being evaluated at runtime.
    /// </summary>
    public sealed class I18nPlaceholderObject
    {
        /// <summary>
        /// Object that holds data
        /// </summary>
        public readonly object Content;

        /// <summary>
        /// Parameters to pass to the method
        /// </summary>
        public object[] Parameters;

        /// <summary>
        /// Callback invoked right before returning its value. It receives "Content" as parameter.
        /// </summary>
        private Func<object, object> callback;
        private Func<object, object[], object> parameterizedCallback;
        private Func<I18nPlaceholderObject, object> selfCallback;

        public I18nPlaceholderObject(object content, Func<object, object> callback = null)
        {
            this.Content = content;
            this.callback = callback;
        }

        [Obsolete("Use Func<I18nPlaceholderObject, object> instead")]
        public I18nPlaceholderObject(object content, Func<object, object[], object> callback, object[] parameters)
        {
            this.Content = content;
            this.parameterizedCallback = callback;
            this.Parameters = parameters;
        }

        public I18nPlaceholderObject(object content, Func<I18nPlaceholderObject, object> callback, object[] parameters = null)
        {
            this.Content = content;
            this.selfCallback = callback;
            this.Parameters = parameters;
        }

        public I18nPlaceholderObject(Func<I18nPlaceholderObject, object> callback, object[] parameters = null)
        {
            this.selfCallback = callback;
            this.Parameters = parameters;
        }

        public override string ToString()
        {
            object obj = string.Empty;
            if (this.callback != null) obj = this.callback.Invoke(this.Content);
            else if (this.selfCallback != null) obj = this.selfCallback.Invoke(this);
            else if (this.parameterizedCallback != null) obj = this.parameterizedCallback.Invoke(this.Content, this.Parameters);
            else obj = this.Content;
            // A callback returning null throws here, as does a null Content with no callback.
            return obj.ToString();
        }

        /// <summary>
        /// Returns an object as the result of its evaluation, using an I18nManager instance and optional set of placeholders.
        /// </summary>
        /// <param name="i18n">I18nManager instance used for text evaluation</param>
        /// <param name="placeholders">Placeholders used to make text evaluation</param>
        /// <returns>Object with the native type depending on result of evaluation.</returns>
        public object Value(I18nManager i18n, I18nPlaceholders placeholders = null)
        {
            object result = null;
            if (this.callback != null) result = this.callback.Invoke(this.Content);
            else if (this.parameterizedCallback != null) result = this.parameterizedCallback.Invoke(this.Content, this.Parameters);
            else if (this.selfCallback != null) result = this.selfCallback.Invoke(this);
            else result = i18n.Format(this.Content.ToString(), placeholders ?? I18nPlaceholders.Empty);
            return result;
        }
    }

    #region Placeholders            ///////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// List of string-based key-value-pairs.<br/>
    /// A thread safe object, but slows things down, so don't use it when Gets are going to be massively parsed (ex: all translations)
    /// </summary>
    public sealed class I18nPlaceholders : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Shared by every caller, so anything added to it is seen by all later lookups that use
        /// it.
        /// </summary>
        public static readonly I18nPlaceholders Empty = new I18nPlaceholders(0);

        public static readonly char OpenTag = '{';
        public static readonly char CloseTag = '}';
        public static readonly string OpenSubTag = OpenTag + OpenTag.ToString();
        public static readonly string CloseSubTag = CloseTag + CloseTag.ToString();

        /// <summary>
        /// Dictionary that holds data
        /// </summary>
        private readonly Dictionary<string, object> dictionary;

        /// <summary>
        /// SyncRoot used for thread safe calls
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Returns a new I18nPlaceholders instance with the given starting size
        /// </summary>
        /// <param name="startingSize">Starting size of the Dictionary</param>
        public I18nPlaceholders(int startingSize)
        {
            this.dictionary = new Dictionary<string, object>(startingSize);
        }

        public I18nPlaceholders(params I18nPlaceholders[] otherPlaceholders)
        {
            // Sizes the merged dictionary for the worst case with no shared keys; a null entry in
            // the array throws.
            int totalSize = otherPlaceholders.Sum(plcHolder => plcHolder.Count);
            this.dictionary = new Dictionary<string, object>(totalSize);
            foreach (I18nPlaceholders otherPlaceholder in otherPlaceholders)
                foreach (KeyValuePair<string, object> kvp in otherPlaceholder)
                    Set(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Add or Set* a key,value pair to the dictionary<br />
        /// * if the key exists already, it sets its value to the new one
        /// </summary>
        /// <param name="name">Key</param>
        /// <param name="value">Value</param>
        public void Set(string name, object value)
        {
            this[name] = value;
        }

        public void a(string name, object value) { Set(name, value); }

        public void SetValue(string name, object value) { Set(name, value); }

        public object Get(string name) { return this[name]; }

        public void SetPlaceholderValue(string name, object value) { Set(name, value); }

        public void SetForPlaceholder(string name, object value) { Set(name, value); }

        public void Add(string name, object value) { Set(name, value); }

        public void A(string name, object value) { Set(name, value); }

        public I18nPlaceholders A(params I18nPlaceholders[] otherPlaceholders) { return Add(otherPlaceholders); }

        public I18nPlaceholders CopyFromOther(params I18nPlaceholders[] otherPlaceholders) { return Add(otherPlaceholders); }

        public I18nPlaceholders Add(params I18nPlaceholders[] otherPlaceholders)
        {
            foreach (I18nPlaceholders otherPlaceholder in otherPlaceholders)
                foreach (KeyValuePair<string, object> kvp in otherPlaceholder)
                    Set(kvp.Key, kvp.Value);
            return this;
        }

        /// <summary>
        /// Gets the value of the desired key (NULL if not found),
        /// or adds/sets a key,value pair to the dictionary
        /// </summary>
        /// <param name="key">Key</param>
        public object this[string key]
        {
            get
            {
                object value;
                lock (this.syncRoot)
                {
                    this.dictionary.TryGetValue(key, out value);
                }
                return value;
            }
            set
            {
                lock (this.syncRoot)
                {
                    // Overwrites rather than throwing on a duplicate key, so merging lets later
                    // sources win.
                    if (this.dictionary.ContainsKey(key))
                    {
                        this.dictionary[key] = value;
                    }
                    else
                    {
                        this.dictionary.Add(key, value);
                    }
                }
            }
        }

        public object Value(string key)
        {
            lock (this.syncRoot)
            {
                // Nested lock on the same object; Monitor is re-entrant, so this does not
                // deadlock.
                return this[key];
            }
        }

        /// <summary>
        /// Clears the Dictionary
        /// </summary>
        public void Clear()
        {
            lock (this.syncRoot)
            {
                this.dictionary.Clear();
            }
        }

        /// <summary>
        /// Returns true if the instance contains the given key
        /// </summary>
        /// <param name="key">Key to check</param>
        public bool Contains(string key)
        {
            lock (this.syncRoot)
            {
                return this.dictionary.ContainsKey(key);
            }
        }

        /// <summary>
        /// Total size of the Dictionary
        /// </summary>
        public int Count
        {
            get
            {
                // Read without the lock, so it may be stale while another thread writes.
                return this.dictionary.Count;
            }
        }

        /// <summary>
        /// Returns an iterator that points one position before the start of the Dictionary
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Enumeration goes through the sync root so that merging does not race with concurrent
            // Set calls.
            return new SafeEnumerator<KeyValuePair<string, object>>(this.dictionary, this.syncRoot);
        }

        /// <summary>
        /// Returns an enumerator that points one position before the start of the Dictionary
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that points one position before the start of the Dictionary
        /// </summary>
        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Walks through all the entries of the Dictionary
        /// </summary>
        public void Iterate()
        {
            // The body is empty; the loop only takes and releases the enumerator.
            foreach (KeyValuePair<string, object> kvp in this)
            {
            }
        }
    }

    #endregion
}
