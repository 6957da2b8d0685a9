/*
 * Turns a gettext Plural-Forms header into tokens read one at a time. PluralFormsScanner keeps the
 * text, a read index and the current token: the constructor reads the first token, A() returns it
 * and a() advances. Each PluralFormsToken is fixed once built and carries its Type plus, for
 * numbers, the parsed value. Only three words and a fixed set of symbols are known; anything else
 * stops the scan.
 */
using System.Globalization;

namespace Common.I18n.GettextUtility
{
    /// <summary>
    /// One token of a plural forms header: A() gives its type, a() its number.
    /// </summary>
    internal sealed class PluralFormsToken
    {
        /// <summary>
        /// Eof is the first member, so default(Type) is Eof; Reminder is the type produced for '%'.
        /// </summary>
        public enum Type
        {
            Eof,
            Nplurals,
            Plural,
            N,
            Number,
            Assign,
            Semicolon,
            Question,
            Colon,
            LogicalOr,
            LogicalAnd,
            Equal,
            NotEqual,
            Greater,
            Less,
            GreaterOrEqual,
            LessOrEqual,
            Reminder,
            LeftBracket,
            RightBracket
        }

        private readonly Type type;
        /// <summary>
        /// Holds the value only for Number tokens; for every other type it stays 0.
        /// </summary>
        private readonly int number;

        public PluralFormsToken(Type type, int number = 0)
        {
            this.type = type;
            this.number = number;
        }

        public PluralFormsToken(PluralFormsToken token)
            : this(token.type, token.number)
        {
        }

        public Type A()
        {
            return type;
        }

        public int a()
        {
            return number;
        }
    }

    /// <summary>
    /// Splits a header such as "nplurals=2; plural=(n != 1);" into tokens. It starts on the first
    /// token; a() moves on and is false at an unknown character or past the end.
    /// </summary>
    internal sealed class PluralFormsScanner
    {
        private readonly string text;
        private int index;
        private PluralFormsToken current;

        public PluralFormsScanner(string text)
        {
            // Null text becomes empty, so the first Scan returns Eof.
            this.text = text ?? string.Empty;
            // If the first character is unknown, Scan returns null and current becomes Eof, so
            // such text looks the same as empty text.
            current = Scan() ?? new PluralFormsToken(PluralFormsToken.Type.Eof);
        }

        public PluralFormsToken A()
        {
            return current;
        }

        public bool a()
        {
            if (current.A() == PluralFormsToken.Type.Eof)
            { return false; }
            PluralFormsToken next = Scan();
            // On an unknown character, current keeps the previous token, while index has already
            // moved past what Scan read.
            if (next == null)
            { return false; }
            current = next;
            return true;
        }

        private PluralFormsToken Scan()
        {
            // Whitespace between tokens is skipped, so "n!=1" and "n != 1" give the same tokens.
            while (index < text.Length && char.IsWhiteSpace(text[index]))
            { index++; }
            if (index >= text.Length)
            { return new PluralFormsToken(PluralFormsToken.Type.Eof); }
            char c = text[index];
            if (char.IsDigit(c))
            {
                int start = index;
                while (index < text.Length && char.IsDigit(text[index]))
                { index++; }
                // A whole digit run is one number, so "10" gives Number 10; a run too large for
                // int makes int.Parse throw OverflowException.
                return new PluralFormsToken(PluralFormsToken.Type.Number, int.Parse(text.Substring(start, index - start), CultureInfo.InvariantCulture));
            }
            if (char.IsLetter(c))
            {
                int start = index;
                // The whole letter run is read before matching, so "nplurals" never splits into
                // "n" plus a rest, and "n%10" gives N, Reminder, Number 10.
                while (index < text.Length && char.IsLetter(text[index]))
                { index++; }
                switch (text.Substring(start, index - start))
                {
                    case "nplurals": return new PluralFormsToken(PluralFormsToken.Type.Nplurals);
                    case "plural": return new PluralFormsToken(PluralFormsToken.Type.Plural);
                    case "n": return new PluralFormsToken(PluralFormsToken.Type.N);
                    // Any other word, such as "x", ends the scan with null.
                    default: return null;
                }
            }
            // Pairs are checked before single characters, so "!=" is NotEqual rather than an
            // unknown '!', and "==" is not two Assigns; at the last character pair is null.
            string pair = index + 1 < text.Length ? text.Substring(index, 2) : null;
            switch (pair)
            {
                case "||": index += 2; return new PluralFormsToken(PluralFormsToken.Type.LogicalOr);
                case "&&": index += 2; return new PluralFormsToken(PluralFormsToken.Type.LogicalAnd);
                case "==": index += 2; return new PluralFormsToken(PluralFormsToken.Type.Equal);
                case "!=": index += 2; return new PluralFormsToken(PluralFormsToken.Type.NotEqual);
                case ">=": index += 2; return new PluralFormsToken(PluralFormsToken.Type.GreaterOrEqual);
                case "<=": index += 2; return new PluralFormsToken(PluralFormsToken.Type.LessOrEqual);
            }
            index++;
            switch (c)
            {
                case '=': return new PluralFormsToken(PluralFormsToken.Type.Assign);
                case ';': return new PluralFormsToken(PluralFormsToken.Type.Semicolon);
                case '?': return new PluralFormsToken(PluralFormsToken.Type.Question);
                case ':': return new PluralFormsToken(PluralFormsToken.Type.Colon);
                case '>': return new PluralFormsToken(PluralFormsToken.Type.Greater);
                case '<': return new PluralFormsToken(PluralFormsToken.Type.Less);
                case '%': return new PluralFormsToken(PluralFormsToken.Type.Reminder);
                case '(': return new PluralFormsToken(PluralFormsToken.Type.LeftBracket);
                case ')': return new PluralFormsToken(PluralFormsToken.Type.RightBracket);
                // A lone '!', '&' or '|' is unknown here and gives null.
                default: return null;
            }
        }
    }
}
