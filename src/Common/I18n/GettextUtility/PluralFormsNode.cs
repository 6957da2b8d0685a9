namespace Common.I18n.GettextUtility
{
    /// <summary>
    /// A node of a parsed plural expression: A() gives its token, A(i, node) sets and a(i) gets
    /// operand i (0 to 2).
    /// </summary>
    internal sealed class PluralFormsNode
    {
        private readonly PluralFormsToken token;
        private readonly PluralFormsNode[] nodes = new PluralFormsNode[3];

        public PluralFormsNode(PluralFormsToken token)
        {
            this.token = token;
        }

        public PluralFormsToken A()
        {
            return token;
        }

        public void A(int index, PluralFormsNode node)
        {
            nodes[index] = node;
        }

        public PluralFormsNode a(int index)
        {
            return nodes[index];
        }

        /// <summary>
        /// The value of the expression for n; comparisons give 1 or 0.
        /// </summary>
        public long Evaluate(long n)
        {
            switch (token.A())
            {
                case PluralFormsToken.Type.N: return n;
                case PluralFormsToken.Type.Number: return token.a();
                case PluralFormsToken.Type.Question: return nodes[0].Evaluate(n) != 0 ? nodes[1].Evaluate(n) : nodes[2].Evaluate(n);
                case PluralFormsToken.Type.LogicalOr: return nodes[0].Evaluate(n) != 0 || nodes[1].Evaluate(n) != 0 ? 1 : 0;
                case PluralFormsToken.Type.LogicalAnd: return nodes[0].Evaluate(n) != 0 && nodes[1].Evaluate(n) != 0 ? 1 : 0;
            }
            long left = nodes[0].Evaluate(n);
            long right = nodes[1].Evaluate(n);
            switch (token.A())
            {
                case PluralFormsToken.Type.Equal: return left == right ? 1 : 0;
                case PluralFormsToken.Type.NotEqual: return left != right ? 1 : 0;
                case PluralFormsToken.Type.Greater: return left > right ? 1 : 0;
                case PluralFormsToken.Type.Less: return left < right ? 1 : 0;
                case PluralFormsToken.Type.GreaterOrEqual: return left >= right ? 1 : 0;
                case PluralFormsToken.Type.LessOrEqual: return left <= right ? 1 : 0;
                default: return right == 0 ? 0 : left % right;
            }
        }
    }

    /// <summary>
    /// Gives the plural form index for a count. A header that does not parse leaves the gettext
    /// default, plural=(n != 1).
    /// </summary>
    public sealed class PluralFormsCalculator
    {
        private int nplurals = 2;
        private PluralFormsNode plural;

        public static PluralFormsCalculator A(string header)
        {
            PluralFormsCalculator calculator = new PluralFormsCalculator();
            new PluralFormsParser(new PluralFormsScanner(header)).A(calculator);
            return calculator;
        }

        internal void A(int nplurals, PluralFormsNode plural)
        {
            this.nplurals = nplurals;
            this.plural = plural;
        }

        public int A(long n)
        {
            long index = plural == null ? (n != 1 ? 1 : 0) : plural.Evaluate(n);
            // An index outside 0..nplurals-1 is left to the caller, which falls back to form 0.
            return index < 0 || index >= nplurals ? -1 : (int)index;
        }
    }
}
