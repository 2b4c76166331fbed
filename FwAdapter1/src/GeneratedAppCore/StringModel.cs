/*
 * Treats text as terms joined by '+', where double-quoted terms are literal text and other terms
 * may be math expressions. mSplitTerms finds the joining '+' signs, skipping those inside quotes,
 * parentheses, brackets or a number's exponent, and both Execute and RemoveOperators work on its
 * terms. Execute sends each unquoted term through the math model for library calls, then through
 * the evaluator, and quotes the number it gets; RemoveOperators strips quotes and joiners to give
 * plain text. SurroundVariableClausesInDoubleQuotes scans character by character with a quote flag
 * so that a %..% clause gets quotes only outside an existing literal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Agilent.N5467A.FrameworkApi;

namespace Agilent.N5467A.GeneratedAppCore
{
    /// <summary>
    /// Computes text expressions: double-quoted literals and other terms joined by '+'
    /// (a '+' inside quotes, parentheses, brackets or a number's exponent does not join).
    /// </summary>
    internal class StringModel : IStringModel
    {
        private const char Quote = '"';
        private const char Joiner = '+';

        /// <summary>
        /// \G anchors a match at the position passed to Match, so a clause is found only where the
        /// scan stands; its body may not hold '%' or a quote, so %CFG:Gain% matches.
        /// </summary>
        private static readonly Regex sVariableClause = new Regex("\\G%(CFG|EV|STG):[^%\"]*%");

        /// <summary>
        /// Resolves library calls in a term before the evaluator sees it.
        /// </summary>
        private readonly IMathModel mMathModel;

        public StringModel(IMathModel mathModel)
        {
            mMathModel = mathModel;
        }

        public string SurroundVariableClausesInDoubleQuotes(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var result = new StringBuilder();
            var inQuotes = false;
            var position = 0;
            while (position < text.Length)
            {
                // No clause is looked for inside a literal: 'x %EV:a%' becomes 'x "%EV:a%"', while
                // '"%EV:a%"' stays as it is.
                var clause = inQuotes ? Match.Empty : sVariableClause.Match(text, position);
                if (clause.Success)
                {
                    result.Append(Quote).Append(clause.Value).Append(Quote);
                    // The whole clause is skipped; since it holds no quote, inQuotes does not
                    // change.
                    position += clause.Length;
                    continue;
                }

                if (text[position] == Quote)
                {
                    inQuotes = !inQuotes;
                }
                result.Append(text[position]);
                position++;
            }
            return result.ToString();
        }

        public string Execute(string text, IFwEvaluator evaluator)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var terms = mSplitTerms(text);
            for (var i = 0; i < terms.Count; i++)
            {
                var term = terms[i].Trim();
                // Empty terms and any term holding a quote are left as they are, so a literal such
                // as "abc" is never evaluated.
                if (term.Length == 0 || term.IndexOf(Quote) >= 0)
                {
                    continue;
                }

                var expression = mMathModel.Execute(term, evaluator);
                double value;
                if (mTryEvaluate(expression, evaluator, out value))
                {
                    // e.g. the term 2*3 becomes "6"; a term that does not evaluate keeps its text,
                    // spacing included.
                    terms[i] = Quote + value.ToString(CultureInfo.InvariantCulture) + Quote;
                }
            }
            // Rejoined with a bare '+'; the spacing around evaluated terms is dropped with their
            // old text.
            return string.Join(Joiner.ToString(), terms.ToArray());
        }

        public string RemoveOperators(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var result = new StringBuilder();
            foreach (var term in mSplitTerms(text))
            {
                // Each term is trimmed and loses every quote, so '"Gain: " + "6"' gives 'Gain: 6':
                // a space inside the quotes stays.
                result.Append(term.Trim().Replace(Quote.ToString(), string.Empty));
            }
            return result.ToString();
        }

        // A text that is not an expression (a word, a sentence) does not evaluate: it stays text.
        private static bool mTryEvaluate(string expression, IFwEvaluator evaluator, out double value)
        {
            value = double.NaN;
            try
            {
                // Only FormatException and ArgumentException mean the text is not an expression;
                // any other exception goes on to the caller.
                value = evaluator.Evaluate(expression);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (ArgumentException)
            {
            }
            return false;
        }

        private static List<string> mSplitTerms(string text)
        {
            var terms = new List<string>();
            var inQuotes = false;
            var depth = 0;
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == Quote)
                {
                    // A quote toggles the flag even inside parentheses or brackets.
                    inQuotes = !inQuotes;
                }
                else if (inQuotes)
                {
                    continue;
                }
                else if (c == '(' || c == '[')
                {
                    depth++;
                }
                else if (c == ')' || c == ']')
                {
                    depth--;
                }
                else if (c == Joiner && depth == 0 && !mIsExponentSign(text, i))
                {
                    terms.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            // The last term is always added, so n joining '+' signs give n+1 terms, and a trailing
            // '+' gives an empty last term.
            terms.Add(text.Substring(start));
            return terms;
        }

        // The '+' of a number such as 1e+3.
        private static bool mIsExponentSign(string text, int index)
        {
            // A '+' counts as an exponent sign only with a digit and 'e' or 'E' before it and a
            // digit after it: '2.5E+3' stays one term, while 'e+3' splits.
            return index >= 2 && index + 1 < text.Length
                   && (text[index - 1] == 'e' || text[index - 1] == 'E')
                   && char.IsDigit(text[index - 2]) && char.IsDigit(text[index + 1]);
        }
    }
}
