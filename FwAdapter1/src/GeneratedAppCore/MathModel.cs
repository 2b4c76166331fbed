/*
 * Replaces user math library references in an expression by their numbers before the framework
 * evaluator sees it. Execute scans for id:name matches; an id of a loaded library becomes a
 * function call when '(' follows and a property read otherwise, while other matches are copied
 * unchanged. The arguments of a call are scanned the same way first, without parentheses around
 * negatives, then each scalar or array element is evaluated before the library runs. The libraries
 * are loaded by reflection from the paths in MainModel.AddIn and cached until a different
 * AddInFile instance appears there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.MathLibraryUtilities;

namespace Agilent.N5467A.GeneratedAppCore
{
    /// <summary>
    /// Computes the calls of the user math libraries that the add-in's file names.
    /// </summary>
    internal class MathModel : IMathModel
    {
        // libraryId:name, not inside a %CFG:..% clause nor part of a longer name.
        private static readonly Regex sLibraryReference = new Regex(@"(?<![\w%.:])([A-Za-z_]\w*):([A-Za-z_]\w*)");

        /// <summary>
        /// The AddInFile the cache was built from, compared by reference:
        /// MainModel.OnNeedUserDefinedAppInfo loads a new instance, and the next call then loads
        /// the libraries again.
        /// </summary>
        private AddInFile mLibrariesAddIn;
        /// <summary>
        /// Null until the first mGetLibraries call.
        /// </summary>
        private Dictionary<string, IMathLibrary> mLibraries;

        public string Execute(string expression, IFwEvaluator evaluator)
        {
            return mReplaceLibraryReferences(expression, evaluator, true);
        }

        // A negative value goes in parentheses so that it fits any place in an expression, but not in the
        // arguments of a call, where each argument must be a plain number.
        private string mReplaceLibraryReferences(string expression, IFwEvaluator evaluator, bool parenthesizeNegatives)
        {
            // Text with no reference comes back as it was, and the libraries are not loaded for
            // it.
            if (string.IsNullOrEmpty(expression) || !sLibraryReference.IsMatch(expression))
            {
                return expression;
            }

            var libraries = mGetLibraries();
            var result = new StringBuilder();
            var position = 0;
            // Each later match starts at position, which has moved past a whole call, so
            // references inside a call's arguments are not matched here; mExecuteFunction handles
            // them.
            for (var match = sLibraryReference.Match(expression); match.Success; match = sLibraryReference.Match(expression, position))
            {
                // Copies the text between the end of the previous match or call and this match.
                result.Append(expression, position, match.Index - position);
                position = match.Index + match.Length;

                var id = match.Groups[1].Value;
                var name = match.Groups[2].Value;
                IMathLibrary library;
                if (!libraries.TryGetValue(id, out library))
                {
                    // Not a library of this add-in: the text stays for the evaluator.
                    result.Append(match.Value);
                    continue;
                }

                double value;
                // Whitespace may stand between the name and '(': 'um:f (2)' is still a call, while
                // 'um:p + 1' reads the property p.
                var open = mSkipSpace(expression, position);
                if (open < expression.Length && expression[open] == '(')
                {
                    // Nested parentheses are counted: for 'um:f(a(1),2)+3', close is the ')' just
                    // before '+3' and the arguments text is 'a(1),2'.
                    var close = mFindClosingParenthesis(expression, open);
                    var call = expression.Substring(match.Index, close + 1 - match.Index);
                    value = mExecuteFunction(library, id, name, expression.Substring(open + 1, close - open - 1), call, evaluator);
                    // Resumes after the ')' so the rest of the expression, here '+3', is scanned
                    // next.
                    position = close + 1;
                }
                else
                {
                    value = library.GetPropertyValue(new UdaPropertyInfo(id, name, typeof(double)));
                }

                // At the top level -2.5 becomes '(-2.5)', so '3-um:p' gives '3-(-2.5)' rather than
                // '3--2.5'.
                result.Append(mFormat(value, parenthesizeNegatives));
            }

            // Copies the text after the last match, or the whole tail when the last match was left
            // unchanged.
            result.Append(expression, position, expression.Length - position);
            return result.ToString();
        }

        private double mExecuteFunction(IMathLibrary library, string id, string name, string argumentsText, string call, IFwEvaluator evaluator)
        {
            // Calls inside the arguments first, so that each argument is a number or a variable.
            var info = new UdaFunctionInfo(id, name, mReplaceLibraryReferences(argumentsText, evaluator, false));
            // The whole call text, name and parentheses included, goes into the message so the
            // user can find it in the expression.
            if (info.ArgumentError)
            {
                throw new ArgumentException("Invalid argument in the math library call '" + call +
                                            "': each argument must be a number, a variable or an array [a,b,...] of them.");
            }

            var parameters = new List<object>();
            // Each argument goes through the framework evaluator, so it may be a variable name as
            // well as a number; an array parameter is evaluated element by element into a
            // double[].
            for (var i = 0; i < info.NumParameters; i++)
            {
                if (info.GetParameterType(i) == typeof(double[]))
                {
                    var elements = info.GetArrayParameter(i);
                    var values = new double[elements.Length];
                    for (var j = 0; j < elements.Length; j++)
                    {
                        values[j] = mEvaluate(elements[j], evaluator);
                    }
                    parameters.Add(values);
                }
                else
                {
                    parameters.Add(mEvaluate(info.GetScalarParameter(i), evaluator));
                }
            }

            // parameters keeps the argument order, with one double or double[] per parameter.
            return library.ExecuteFunction(info, parameters);
        }

        private double mEvaluate(string argument, IFwEvaluator evaluator)
        {
            return evaluator.Evaluate(argument.Trim());
        }

        private Dictionary<string, IMathLibrary> mGetLibraries()
        {
            var addIn = MainModel.AddIn;
            // The same AddInFile instance means the cache is current; on the first call
            // mLibrariesAddIn is null, so the libraries are loaded.
            if (mLibrariesAddIn == addIn)
            {
                return mLibraries;
            }

            var libraries = new Dictionary<string, IMathLibrary>();
            foreach (var entry in addIn.MathLibraryPaths)
            {
                // Assembly.LoadFrom loads the dll at the combined path from the add-in's file.
                var assembly = Assembly.LoadFrom(entry.Value);
                var typeName = Constants.RequiredNamespaceName + "." + Constants.RequiredClassName;
                var type = assembly.GetType(typeName);
                if (type == null)
                {
                    throw new ArgumentException("The math library " + entry.Value + " has no class " + typeName + ".");
                }
                // CreateInstance needs a public parameterless constructor; the 'as' cast gives
                // null for a type that is not an IMathLibrary, and that is reported with the dll's
                // path.
                var library = Activator.CreateInstance(type) as IMathLibrary;
                if (library == null)
                {
                    throw new ArgumentException("The class " + typeName + " in " + entry.Value + " is not an IMathLibrary.");
                }
                // The library is given the Id it is known by in the expressions.
                library.Initialize(entry.Key);
                libraries[entry.Key] = library;
            }

            // The cache fields change only after every library has loaded, so a throw leaves the
            // previous cache, or none, and the next call tries again.
            mLibraries = libraries;
            mLibrariesAddIn = addIn;
            return mLibraries;
        }

        private static int mSkipSpace(string text, int position)
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
            return position;
        }

        private static int mFindClosingParenthesis(string text, int open)
        {
            // Starts at 0 because text[open] is '(', which makes depth 1 on the first pass.
            var depth = 0;
            for (var i = open; i < text.Length; i++)
            {
                if (text[i] == '(')
                {
                    depth++;
                }
                else if (text[i] == ')')
                {
                    depth--;
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }
            // Reached when the parentheses never balance, e.g. 'um:f(1,(2)'.
            throw new ArgumentException("Missing ')' in '" + text + "'.");
        }

        private static string mFormat(double value, bool parenthesizeNegative)
        {
            // The 'R' format keeps every digit needed to read the same double back, and the
            // invariant culture gives '.' as decimal separator in any locale; 1e20 gives '1E+20'.
            var text = value.ToString("R", CultureInfo.InvariantCulture);
            return parenthesizeNegative && value < 0 ? "(" + text + ")" : text;
        }
    }
}
