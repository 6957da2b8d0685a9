/*
 * One line of INI content: a blank line, a comment, a section heading or a key/value pair,
 * together with its name and value.
 */
namespace Common.Serialization
{
    using System;
    using System.Globalization;

    public sealed class IniEntry
    {
        private const char EOL = '\n';
        private string name;
        private object value;
        public IniEntryType Type { get; private set; }

        internal IniEntry(IniEntryType type = IniEntryType.WhiteLine) : this(type, null, null)
        {
        }

        internal IniEntry(IniEntryType type, object value) : this(type, value, null)
        {
        }

        /// <summary>
        /// Name and Value are set only from non-null arguments, so omitted ones stay null.
        /// </summary>
        internal IniEntry(IniEntryType type, object value, string iniKey)
        {
            Type = type;
            if (iniKey != null)
            {
                Name = iniKey;
            }
            if (value != null)
            {
                Value = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            // Names are stored lower-cased, so "Port" becomes "port".
            set
            {
                name = (value == null) ? null : value.ToLower();
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Rewrites Value as a line break, then the old value, then the comment: value "x" with
        /// comment ";c" becomes "\nx;c".
        /// </summary>
        public void AddInlineComment(object comment)
        {
            Value = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", '\n', Value, comment);
        }

        public enum IniEntryType
        {
            WhiteLine,
            Comment,
            Section,
            KeyValue
        }
    }
}
