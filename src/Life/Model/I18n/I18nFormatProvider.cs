using System;
using System.Collections.Generic;
using System.Globalization;

namespace Life.Model.I18n
{
    /// <summary>
    /// Lets named custom formatters override standard format strings, falling back to the wrapped
    /// culture provider.
    /// </summary>
    internal sealed class I18nFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// The internalProvider.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IFormatProvider internalProvider;

        /// <summary>
        /// The formatters.
        /// </summary>
        private readonly Dictionary<string, I18nFormatterBase> formatters = new Dictionary<string, I18nFormatterBase>();

        /// <summary>
        /// Initializes a new instance of the <see cref="I18nFormatProvider"/> class.
        /// </summary>
        public I18nFormatProvider()
            : this(CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="I18nFormatProvider"/> class.
        /// </summary>
        /// <param name="provider">The format provider.</param>
        public I18nFormatProvider(IFormatProvider provider)
        {
            this.Provider = provider;
        }

        /// <summary>
        /// Gets the <see cref="I18nFormatterBase"/>s.
        /// </summary>
        /// <value>The formatters.</value>
        internal Dictionary<string, I18nFormatterBase> Formatters
        {
            get
            {
                return formatters;
            }
        }

        /// <summary>
        /// Gets the format provider.
        /// </summary>
        /// <value>The format provider.</value>
        internal IFormatProvider Provider
        {
            get
            {
                return internalProvider;
            }

            set
            {
                internalProvider = value;
            }
        }

        public object GetFormat(Type formatType)
        {
            // Returning itself only for ICustomFormatter is what makes string.Format route every
            // argument through Format below.
            return formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string format, object arg, System.IFormatProvider formatProvider)
        {
            I18nFormatterBase formatter;
            // A null format string makes TryGetValue throw. Null arguments skip the custom
            // formatters.
            if (arg != null && this.Formatters.TryGetValue(format, out formatter))
            {
                return formatter.Format(arg);
            }

            // Unregistered formats are passed to the wrapped provider by rebuilding the format
            // item, for example "{0:N2}".
            return string.Format(this.Provider, "{0:" + format + "}", arg);
        }
    }
}
