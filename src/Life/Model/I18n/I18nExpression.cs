/*
 * Evaluates a math expression with RpnExpressionBase and MathParser, in which an operand may name
 * a placeholder; the operand is replaced by that placeholder's value before the math is done.
 * Parse passes the MathParser instance and the text to the base class, and the base class resolves
 * operands through the OnGetOperand override. That override reads the Placeholders and Translator
 * that the constructor sets once. Both a parse failure and empty input return an empty string.
 */
using System;
using Common.Math.RpnParser;

namespace Life.Model.I18n
{

    internal sealed class I18nExpression : RpnExpressionBase
    {

        /// <summary>
        /// The placeholders.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private I18nPlaceholders placeholders;

        /// <summary>
        /// The translator.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private I18nManager translator;

        /// <summary>
        /// Initializes a new instance of the <see cref="I18nExpression"/> class.
        /// </summary>
        public I18nExpression(I18nPlaceholders placeholders, I18nManager translator)
        {
            if (placeholders != null)
            {
                this.Placeholders = placeholders;
            }

            this.Translator = translator;
        }

        /// <summary>
        /// Gets the placeholders.
        /// </summary>
        /// <value>The placeholders.</value>
        public I18nPlaceholders Placeholders
        {
            get
            {
                return placeholders;
            }

            private set
            {
                placeholders = value;
            }
        }

        /// <summary>
        /// Gets the translator.
        /// </summary>
        /// <value>The translator.</value>
        public I18nManager Translator
        {
            get
            {
                return translator;
            }

            private set
            {
                translator = value;
            }
        }

        /// <summary>
        /// Parses the expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        public string Parse(string expression)
        {
            // A null expression throws here, because Length is read outside the try; an empty
            // expression skips parsing and returns string.Empty.
            if (0 < expression.Length)
            {
                try
                {
                    // Any exception thrown while parsing is caught and dropped, so text that
                    // cannot be evaluated also returns string.Empty.
                    return this.Parse(MathParser.Instance(), expression);
                }
                catch (Exception)
                {
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// ゲット演算値
        /// </summary>
        /// <returns>演算値</returns>
        /// <param name="operand">オペランド</param>
        protected override string OnGetOperand(string operand)
        {
            if (Placeholders != null)
            {
                object placeholder = Placeholders.Value(operand);

                // When Value returns null the operand is kept as written, so a literal such as "3"
                // reaches the parser as "3".
                if (placeholder == null)
                {
                    return operand;
                }

                I18nPlaceholderObject po = placeholder as I18nPlaceholderObject;

                // A placeholder object is resolved through the translator, together with the same
                // placeholder set. Without a translator, control falls through to ToString below,
                // which gives the object's own text and not its translated value.
                if (po != null && Translator != null)
                {
                    return po.Value(Translator, Placeholders).ToString();
                }

                return placeholder.ToString();
            }
            return operand;
        }
    }
}
