/*
 * Turns a gettext Plural-Forms header such as nplurals=2; plural=(n != 1); into a PluralFormsNode
 * tree by recursive descent over one PluralFormsScanner, then hands nplurals and the tree to a
 * PluralFormsCalculator. A reads the header, and the Parse methods form a precedence ladder from
 * loosest to tightest: conditional, ||, &&, ==/!=, relational, % and finally numbers, n and
 * brackets. Each level calls the next tighter one for its operands. Every method shares the
 * scanner's position, and any mismatch or failed advance sends null back up the chain, so A
 * returns false.
 */
using System;

namespace Common.I18n.GettextUtility
{
    /// <summary>
    /// PluralForms-Evaluation-Parser
    /// 
    /// 主要出现在.po结尾的文件中。
    /// 格式为 nplurals=2; plural=(n != 1);
    /// 
    /// 在.po 文件的头信息中得到。第一个nplural为数字，plural为一个公式。
    /// </summary>
    internal sealed class PluralFormsParser
    {
        public PluralFormsParser(PluralFormsScanner scanner)
        {
            this.scanner = scanner;
        }

        /// <summary>
        /// 公式入口
        /// </summary>
        public bool A(PluralFormsCalculator pluralFormsCalculator)
        {
            // Accepts only this exact token run: Nplurals, Assign, Number, Semicolon, Plural,
            // Assign, an expression, Semicolon, Eof. For the header above that is nplurals, =, 2,
            // ;, plural, =, then (n != 1), then ;, then the end. The first mismatch returns false
            // and the calculator is left untouched.
            if (CurrentToken.A() != PluralFormsToken.Type.Nplurals)
            { return false; }
            if (!MoveNext())
            { return false; }
            if (CurrentToken.A() != PluralFormsToken.Type.Assign)
            { return false; }
            if (!MoveNext())
            { return false; }
            if (CurrentToken.A() != PluralFormsToken.Type.Number)
            { return false; }
            // The count is read from the Number token before advancing and is not checked against
            // the formula here.
            int nplurals = CurrentToken.a();
            if (!MoveNext())
            { return false; }
            if (CurrentToken.A() != PluralFormsToken.Type.Semicolon)
            { return false; }
            if (!MoveNext())
            { return false; }
            if (CurrentToken.A() != PluralFormsToken.Type.Plural)
            { return false; }
            if (!MoveNext())
            { return false; }
            if (CurrentToken.A() != PluralFormsToken.Type.Assign)
            { return false; }
            if (!MoveNext())
            { return false; }
            // ParseExpression stops on the trailing semicolon without consuming it, so the check
            // and MoveNext below are what step past it.
            PluralFormsNode plural = ParseExpression();
            if (plural == null)
            { return false; }
            if (CurrentToken.A() != PluralFormsToken.Type.Semicolon)
            { return false; }
            if (!MoveNext())
            { return false; }
            if (CurrentToken.A() != PluralFormsToken.Type.Eof)
            { return false; }
            pluralFormsCalculator.A(nplurals, plural);
            return true;
        }

        /// <summary>
        /// 整条公式处理
        /// </summary>
        private PluralFormsNode ParseExpression()
        {
            PluralFormsNode node = ParseConditional();
            if (node == null)
            { return null; }
            // Only a semicolon may follow the formula. A header with no trailing semicolon yields
            // null, and so does a formula followed by an operator the ladder left unread.
            if (CurrentToken.A() != PluralFormsToken.Type.Semicolon)
            { return null; }
            else return node;
        }

        /// <summary>
        /// Each read asks the scanner through A(). The parser keeps no token of its own, so the
        /// value changes after every MoveNext.
        /// </summary>
        private PluralFormsToken CurrentToken
        {
            get { return scanner.A(); }
        }

        /// <summary>
        /// Passes on the result of scanner.a(). Every caller treats false as a parse failure, so
        /// even the final semicolon must be followed by one more token, which A requires to be Eof.
        /// </summary>
        private bool MoveNext()
        {
            if (!scanner.a())
            { return false; }
            else return true;
        }

        /// <summary>
        /// 处理问号表达式
        /// </summary>
        private PluralFormsNode ParseConditional()
        {
            PluralFormsNode node = ParseLogicalOr();
            if (node == null)
            { return null; }
            PluralFormsNode left = node;
            if (CurrentToken.A() == PluralFormsToken.Type.Question)
            {
                // The node is created from the ? token before advancing, because after MoveNext
                // the current token is already the first token of the branch.
                PluralFormsNode op = new PluralFormsNode(new PluralFormsToken(CurrentToken));
                if (!MoveNext())
                { return null; }
                // Both branches recurse into the full conditional level, so n==1 ? 0 : n==2 ? 1 :
                // 2 puts the whole second ?: at index 2 of the first.
                node = ParseConditional();
                if (node == null)
                { return null; }
                op.A(1, node);
                if (CurrentToken.A() != PluralFormsToken.Type.Colon)
                { return null; }
                if (!MoveNext())
                { return null; }
                node = ParseConditional();
                if (node == null)
                { return null; }
                op.A(2, node);
                // The condition is attached last, at index 0. Index 1 holds the part between ? and
                // :, and index 2 holds the part after :.
                op.A(0, left);
                return op;
            }
            else
            { return left; }
        }

        /// <summary>
        /// 递归处理逻辑表达式
        /// </summary>
        private PluralFormsNode ParseLogicalOr()
        {
            PluralFormsNode node = ParseLogicalAnd();
            if (node == null)
            { return null; }
            PluralFormsNode left = node;
            //逻辑或
            if (CurrentToken.A() == PluralFormsToken.Type.LogicalOr)
            {
                PluralFormsNode op = new PluralFormsNode(new PluralFormsToken(CurrentToken));
                if (!MoveNext())
                { return null; }
                node = ParseLogicalOr();
                if (node == null)
                { return null; }
                PluralFormsNode right = node;
                // Regroups the right-recursive result. For a || b || c, the inner call returns X
                // with b at index 0 and c at index 1. Because X is also ||, op takes a at 0 and b
                // at 1, then becomes X's index 0. The result is (a || b) || c, rooted at X.
                if (right.A().A() == PluralFormsToken.Type.LogicalOr)
                {
                    op.A(0, left);
                    op.A(1, right.a(0));
                    right.A(0, op);
                    return right;
                }
                else
                {
                    op.A(0, left);
                    op.A(1, right);
                    return op;
                }
            }
            else
            { return left; }
        }

        /// <summary>
        /// 递归处理与公式
        /// </summary>
        private PluralFormsNode ParseLogicalAnd()
        {
            PluralFormsNode node = ParseEquality();
            if (node == null)
            { return null; }
            PluralFormsNode left = node;
            //逻辑与
            if (CurrentToken.A() == PluralFormsToken.Type.LogicalAnd)
            {
                PluralFormsNode op = new PluralFormsNode(new PluralFormsToken(CurrentToken));
                if (!MoveNext())
                { return null; }
                node = ParseLogicalAnd();
                if (node == null)
                { return null; }
                PluralFormsNode right = node;
                // Same regrouping as the || level, so a && b && c comes back as (a && b) && c,
                // rooted at the second && node.
                if (right.A().A() == PluralFormsToken.Type.LogicalAnd)
                {
                    op.A(0, left);
                    op.A(1, right.a(0));
                    right.A(0, op);
                    return right;
                }
                else
                {
                    op.A(0, left);
                    op.A(1, right);
                    return op;
                }
            }
            else
            { return left; }
        }

        /// <summary>
        /// 处理相等与不等比较
        /// </summary>
        private PluralFormsNode ParseEquality()
        {
            PluralFormsNode node = ParseRelational();
            if (node == null)
            { return null; }
            PluralFormsNode left = node;
            // At most one == or != is taken at this level. In a == b != c the second operator is
            // left unread, no outer level accepts it, and ParseExpression returns null, so such
            // chains need brackets.
            if (CurrentToken.A() == PluralFormsToken.Type.Equal || CurrentToken.A() == PluralFormsToken.Type.NotEqual)
            {
                PluralFormsNode op = new PluralFormsNode(new PluralFormsToken(CurrentToken));
                if (!MoveNext())
                { return null; }
                node = ParseRelational();
                if (node == null)
                { return null; }
                op.A(1, node);
                op.A(0, left);
                return op;
            }
            else
            { return left; }
        }

        /// <summary>
        /// Binds tighter than the relational operators, and both operands are primaries. So n % 10
        /// parses, but n % 10 % 3 leaves the second % unread and fails, while (n % 10) % 3 parses.
        /// </summary>
        private PluralFormsNode ParseRemainder()
        {
            PluralFormsNode node = ParsePrimary();
            if (node == null)
            { return null; }
            PluralFormsNode left = node;
            if (CurrentToken.A() == PluralFormsToken.Type.Reminder)
            {
                PluralFormsNode op = new PluralFormsNode(new PluralFormsToken(CurrentToken));
                if (!MoveNext())
                { return null; }
                node = ParsePrimary();
                if (node == null)
                { return null; }
                op.A(1, node);
                op.A(0, left);
                return op;
            }
            else
            { return left; }
        }

        /// <summary>
        /// 递归处理判断值
        /// </summary>
        private PluralFormsNode ParseRelational()
        {
            PluralFormsNode node = ParseRemainder();
            if (node == null)
            { return null; }
            PluralFormsNode left = node;
            // At most one relational operator, between two % level operands, as in n % 10 >= 2.
            if (CurrentToken.A() == PluralFormsToken.Type.Greater || CurrentToken.A() == PluralFormsToken.Type.Less || CurrentToken.A() == PluralFormsToken.Type.GreaterOrEqual || CurrentToken.A() == PluralFormsToken.Type.LessOrEqual)
            {
                PluralFormsNode op = new PluralFormsNode(new PluralFormsToken(CurrentToken));
                if (!MoveNext())
                { return null; }
                node = ParseRemainder();
                if (node == null)
                { return null; }
                op.A(1, node);
                op.A(0, left);
                return op;
            }
            else
            { return left; }
        }

        /// <summary>
        /// 处理数字、n 及括号内的公式
        /// </summary>
        private PluralFormsNode ParsePrimary()
        {
            PluralFormsNode pluralFormsNode;
            if (CurrentToken.A() == PluralFormsToken.Type.N || CurrentToken.A() == PluralFormsToken.Type.Number)
            {
                pluralFormsNode = new PluralFormsNode(new PluralFormsToken(CurrentToken));
                if (!MoveNext())
                { return null; }
            }
            else if (CurrentToken.A() == PluralFormsToken.Type.LeftBracket)
            {
                // Brackets restart at the conditional level, so a full formula may appear inside.
                // The bracket tokens themselves produce no node.
                if (!MoveNext())
                { return null; }
                PluralFormsNode inner = ParseConditional();
                if (inner == null)
                { return null; }
                pluralFormsNode = inner;
                if (CurrentToken.A() != PluralFormsToken.Type.RightBracket)
                { return null; }
                if (!MoveNext())
                { return null; }
            }
            else
            { return null; }
            return pluralFormsNode;
        }

        /// <summary>
        /// The single cursor shared by every parse method. The order of calls down the ladder is
        /// what consumes tokens in source order.
        /// </summary>
        private readonly PluralFormsScanner scanner;
    }
}
