using Agilent.N5467A.FrameworkApi;

namespace Agilent.N5467A.GeneratedAppCore
{
    /// <summary>
    /// Computes the user math library calls in a math expression.
    /// </summary>
    public interface IMathModel
    {
        /// <summary>
        /// The expression with each libraryId:function(args) and libraryId:property replaced by its value,
        /// ready for the evaluator.
        /// </summary>
        string Execute(string expression, IFwEvaluator evaluator);
    }

    /// <summary>
    /// Computes text expressions: double-quoted literals and other terms joined by '+'.
    /// </summary>
    public interface IStringModel
    {
        /// <summary>
        /// Puts double quotes around each %CFG:..%, %EV:..% and %STG:..% clause not already inside quotes,
        /// so that the substituted values are taken as text.
        /// </summary>
        string SurroundVariableClausesInDoubleQuotes(string text);

        /// <summary>
        /// Replaces each unquoted term that evaluates (after the user library calls) by its quoted value.
        /// </summary>
        string Execute(string text, IFwEvaluator evaluator);

        /// <summary>
        /// Joins the terms into the plain text: the quotes and the joining '+' removed.
        /// </summary>
        string RemoveOperators(string text);
    }
}
