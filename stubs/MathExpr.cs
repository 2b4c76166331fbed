// Stand-in for the Infiniium framework's MathExpr (not the real framework): the expression tree and the
// parser behind TestStepLib.Evaluator. It reads numbers (1, 2.5, 1e-3), variables, + - * /, unary minus,
// parentheses, [a,b] arrays and function calls; the functions are those of System.Math.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace MathExpr
{
    public abstract class Node
    {
        private readonly Node[] mChildren;

        internal Node(params Node[] children)
        {
            mChildren = children;
        }

        public int ChildCount
        {
            get { return mChildren.Length; }
        }

        public Node this[int index]
        {
            get
            {
                if (index < 0 || index >= mChildren.Length)
                {
                    throw new ArgumentOutOfRangeException("index", "Node " + this + " has " + mChildren.Length + " children, no child " + index);
                }

                return mChildren[index];
            }
        }

        // Binding strength, used to put parentheses back into the text: lower binds looser.
        internal abstract int Precedence { get; }

        internal abstract double Compute(Func<string, double> getVar);

        internal string ChildText(int index, int minPrecedence)
        {
            Node child = mChildren[index];
            string text = child.ToString();
            return child.Precedence < minPrecedence ? "(" + text + ")" : text;
        }

        internal string JoinedChildren()
        {
            return string.Join(",", mChildren.Select(c => c.ToString()).ToArray());
        }

        internal double[] ComputeChildren(Func<string, double> getVar)
        {
            return mChildren.Select(c => c.Compute(getVar)).ToArray();
        }
    }

    public class LiteralNode : Node
    {
        private readonly string mText;
        private readonly double mValue;

        internal LiteralNode(string text, double value)
        {
            mText = text;
            mValue = value;
        }

        internal override int Precedence
        {
            get { return 4; }
        }

        internal override double Compute(Func<string, double> getVar)
        {
            return mValue;
        }

        public override string ToString()
        {
            return mText;
        }
    }

    public class SymbolNode : Node
    {
        private readonly string mSymbol;

        internal SymbolNode(string symbol)
        {
            mSymbol = symbol;
        }

        public string Symbol
        {
            get { return mSymbol; }
        }

        internal override int Precedence
        {
            get { return 4; }
        }

        internal override double Compute(Func<string, double> getVar)
        {
            return getVar(mSymbol);
        }

        public override string ToString()
        {
            return mSymbol;
        }
    }

    public class FxNode : Node
    {
        public enum FxType
        {
            FUNCTION,
            OUTPUTDATA,
            INPUTNORMAL,
            INPUTINVERTED,
            CONTENT
        }

        private readonly string mName;
        private readonly FxType mFx;

        internal FxNode(string name, FxType fx, Node[] arguments)
            : base(arguments)
        {
            mName = name;
            mFx = fx;
        }

        public FxType Fx
        {
            get { return mFx; }
        }

        public string Name
        {
            get { return mName; }
        }

        internal override int Precedence
        {
            get { return 4; }
        }

        internal override double Compute(Func<string, double> getVar)
        {
            double[] args = ComputeChildren(getVar);
            MethodInfo method = typeof(Math).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => string.Equals(m.Name, mName, StringComparison.OrdinalIgnoreCase)
                                     && (m.ReturnType == typeof(double) || m.ReturnType == typeof(int))
                                     && m.GetParameters().Length == args.Length
                                     && m.GetParameters().All(p => p.ParameterType == typeof(double)));
            if (method == null)
            {
                throw new ArgumentException("Unknown function '" + mName + "' with " + args.Length +
                                            " argument(s) in '" + this + "' (the functions are those of System.Math on numbers)");
            }

            return Convert.ToDouble(method.Invoke(null, args.Cast<object>().ToArray()), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return mName + "(" + JoinedChildren() + ")";
        }
    }

    public class NegateNode : Node
    {
        internal NegateNode(Node operand)
            : base(operand)
        {
        }

        internal override int Precedence
        {
            get { return 3; }
        }

        internal override double Compute(Func<string, double> getVar)
        {
            return -this[0].Compute(getVar);
        }

        public override string ToString()
        {
            return "-" + ChildText(0, 3);
        }
    }

    public class ArrayNode : Node
    {
        internal ArrayNode(Node[] elements)
            : base(elements)
        {
        }

        internal override int Precedence
        {
            get { return 4; }
        }

        internal override double Compute(Func<string, double> getVar)
        {
            throw new ArgumentException("The array " + this + " has no single numeric value");
        }

        public override string ToString()
        {
            return "[" + JoinedChildren() + "]";
        }
    }

    public class AddSubNode : Node
    {
        private readonly char mOperator;

        internal AddSubNode(Node left, char op, Node right)
            : base(left, right)
        {
            mOperator = op;
        }

        internal override int Precedence
        {
            get { return 1; }
        }

        internal override double Compute(Func<string, double> getVar)
        {
            double left = this[0].Compute(getVar);
            double right = this[1].Compute(getVar);
            return mOperator == '+' ? left + right : left - right;
        }

        public override string ToString()
        {
            return ChildText(0, 1) + mOperator + ChildText(1, mOperator == '-' ? 2 : 1);
        }
    }

    public class MulDivNode : Node
    {
        private readonly char mOperator;

        internal MulDivNode(Node left, char op, Node right)
            : base(left, right)
        {
            mOperator = op;
        }

        internal override int Precedence
        {
            get { return 2; }
        }

        internal override double Compute(Func<string, double> getVar)
        {
            double left = this[0].Compute(getVar);
            double right = this[1].Compute(getVar);
            return mOperator == '*' ? left * right : left / right;
        }

        public override string ToString()
        {
            return ChildText(0, 2) + mOperator + ChildText(1, mOperator == '/' ? 3 : 2);
        }
    }

    /// <summary>
    /// Parses an expression into a tree. With forUda, a name may carry a user math library prefix
    /// ("lib:Mean([1,2])", "lib:ReferenceImpedance"), which the adapter replaces before evaluating.
    /// </summary>
    public class Parser
    {
        public Node Parse(string text, bool forUda)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            return new Reading(text, forUda).ReadAll();
        }

        private sealed class Reading
        {
            private readonly string mText;
            private readonly bool mForUda;
            private int mPos;

            internal Reading(string text, bool forUda)
            {
                mText = text;
                mForUda = forUda;
            }

            internal Node ReadAll()
            {
                Node node = mExpression();
                mSkipSpace();
                if (mPos < mText.Length)
                {
                    throw mError("unexpected '" + mText[mPos] + "'");
                }

                return node;
            }

            private Node mExpression()
            {
                Node left = mTerm();
                while (true)
                {
                    mSkipSpace();
                    if (mPos >= mText.Length || (mText[mPos] != '+' && mText[mPos] != '-'))
                    {
                        return left;
                    }

                    char op = mText[mPos++];
                    left = new AddSubNode(left, op, mTerm());
                }
            }

            private Node mTerm()
            {
                Node left = mUnary();
                while (true)
                {
                    mSkipSpace();
                    if (mPos >= mText.Length || (mText[mPos] != '*' && mText[mPos] != '/'))
                    {
                        return left;
                    }

                    char op = mText[mPos++];
                    left = new MulDivNode(left, op, mUnary());
                }
            }

            private Node mUnary()
            {
                mSkipSpace();
                if (mPos < mText.Length && mText[mPos] == '-')
                {
                    mPos++;
                    return new NegateNode(mUnary());
                }

                if (mPos < mText.Length && mText[mPos] == '+')
                {
                    mPos++;
                    return mUnary();
                }

                return mPrimary();
            }

            private Node mPrimary()
            {
                mSkipSpace();
                if (mPos >= mText.Length)
                {
                    throw mError("the expression ends where a value is expected");
                }

                char c = mText[mPos];
                if (char.IsDigit(c) || (c == '.' && mPos + 1 < mText.Length && char.IsDigit(mText[mPos + 1])))
                {
                    return mNumber();
                }

                if (char.IsLetter(c) || c == '_')
                {
                    string name = mName();
                    mSkipSpace();
                    if (mPos < mText.Length && mText[mPos] == '(')
                    {
                        mPos++;
                        return new FxNode(name, FxNode.FxType.FUNCTION, mList(')'));
                    }

                    return new SymbolNode(name);
                }

                if (c == '(')
                {
                    mPos++;
                    Node inner = mExpression();
                    mExpect(')');
                    return inner;
                }

                if (c == '[')
                {
                    mPos++;
                    return new ArrayNode(mList(']'));
                }

                throw mError("unexpected '" + c + "'");
            }

            // Reads comma-separated expressions up to and including the closing character.
            private Node[] mList(char close)
            {
                var items = new System.Collections.Generic.List<Node>();
                mSkipSpace();
                if (mPos < mText.Length && mText[mPos] == close)
                {
                    mPos++;
                    return items.ToArray();
                }

                while (true)
                {
                    items.Add(mExpression());
                    mSkipSpace();
                    if (mPos < mText.Length && mText[mPos] == ',')
                    {
                        mPos++;
                        continue;
                    }

                    mExpect(close);
                    return items.ToArray();
                }
            }

            private Node mNumber()
            {
                int start = mPos;
                mDigits();
                if (mPos < mText.Length && mText[mPos] == '.')
                {
                    mPos++;
                    mDigits();
                }

                if (mPos < mText.Length && (mText[mPos] == 'e' || mText[mPos] == 'E'))
                {
                    int exponentStart = mPos;
                    mPos++;
                    if (mPos < mText.Length && (mText[mPos] == '+' || mText[mPos] == '-'))
                    {
                        mPos++;
                    }

                    if (mPos < mText.Length && char.IsDigit(mText[mPos]))
                    {
                        mDigits();
                    }
                    else
                    {
                        mPos = exponentStart;
                    }
                }

                string text = mText.Substring(start, mPos - start);
                double value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                return new LiteralNode(text, value);
            }

            private void mDigits()
            {
                while (mPos < mText.Length && char.IsDigit(mText[mPos]))
                {
                    mPos++;
                }
            }

            private string mName()
            {
                int start = mPos;
                while (mPos < mText.Length)
                {
                    char c = mText[mPos];
                    if (char.IsLetterOrDigit(c) || c == '_')
                    {
                        mPos++;
                    }
                    else if (mForUda && c == ':' && mPos + 1 < mText.Length && (char.IsLetter(mText[mPos + 1]) || mText[mPos + 1] == '_'))
                    {
                        mPos++;
                    }
                    else
                    {
                        break;
                    }
                }

                return mText.Substring(start, mPos - start);
            }

            private void mExpect(char c)
            {
                mSkipSpace();
                if (mPos >= mText.Length || mText[mPos] != c)
                {
                    throw mError("'" + c + "' expected");
                }

                mPos++;
            }

            private void mSkipSpace()
            {
                while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos]))
                {
                    mPos++;
                }
            }

            private FormatException mError(string what)
            {
                return new FormatException("Cannot read the expression '" + mText + "': " + what + " at position " + mPos);
            }
        }
    }
}
