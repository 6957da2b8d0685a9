namespace Life.Model
{
    /// <summary>
    /// Base for custom formatters registered by name in I18nFormatProvider; each one formats an
    /// argument using its stored pattern.
    /// </summary>
    public abstract class I18nFormatterBase
    {
        /// <summary>
        /// The pattern.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string pattern;

        /// <summary>
        /// Formats an object.
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>The formatted object.</returns>
        public abstract string Format(object o);

        /// <summary>
        /// Initializes a new instance of the <see cref="I18nFormatterBase"/> class.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        protected I18nFormatterBase(string pattern)
        {
            this.Pattern = pattern;
        }

        /// <summary>
        /// Gets the pattern.
        /// </summary>
        /// <value>The pattern.</value>
        public string Pattern {
            get
            {
                return pattern;
            }

            private set
            {
                pattern = value;
            }
        }
    }
}
