/*
 * Describes one callable function of a math library by library id, name and an ordered list of
 * parameter types, each double or double[]. It is built in one of two ways. The text constructor
 * runs ParseArguments to split an argument string into a type and raw text per argument, which
 * ArgumentError, GetScalarParameter and GetArrayParameter read back. The reflection constructor
 * takes the types and description texts and stores no argument text. Equals and GetHashCode use
 * only the name, LibraryId and parameter types, so a descriptor parsed from text can find the
 * matching reflected descriptor used as a dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Agilent.N5467A.MathLibraryUtilities
{
    /// <summary>
    /// Serializable lets instances be passed by value out of the MarshalByRefObject library.
    /// </summary>
    [Serializable, Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class UdaFunctionInfo
    {
        #region Public Stuff

        /// <summary>
        /// Built by the private constructor, so it has an empty LibraryId, a null name and no
        /// parameters; its Signature comes out as "()".
        /// </summary>
        public static readonly UdaFunctionInfo NullInfo = new UdaFunctionInfo();    // Used to indicate the user has requested a col no longer valid.
        private readonly string mFunctionName;
        /// <summary>
        /// Raw text of each argument, kept parallel to mParameterTypes by index; only the text
        /// constructor fills it.
        /// </summary>
        private readonly List<string> mParameters = new List<string>();
        private readonly string mParameterDescriptions = string.Empty;
        private readonly List<Type> mParameterTypes = new List<Type>();

        private readonly string mReturnValueDescription = string.Empty;
        /// <summary>
        /// Starts false and only SetSignatureError changes it; nothing resets it.
        /// </summary>
        private bool mSignatureError;

        public UdaFunctionInfo(string libraryId, string functionName, string allParameterText)
        {
            LibraryId = libraryId;
            mFunctionName = functionName;
            // Passing readonly fields by ref is allowed inside a constructor; the parser appends
            // to them. For "1,[2,3]" the types become double and double[] and the texts "1" and
            // "[2,3]".
            ParseArguments(allParameterText, ref mParameterTypes, ref mParameters);
        }

        public UdaFunctionInfo(string libraryId, string functionName, IEnumerable<Type> parameterTypes, string returnValueDescription, string parameterDescriptions)
        {
            LibraryId = libraryId;
            mFunctionName = functionName;
            // No argument texts are stored here, so mParameters stays empty for descriptors built
            // this way.
            mParameterTypes.AddRange(parameterTypes);
            mReturnValueDescription = returnValueDescription;
            mParameterDescriptions = parameterDescriptions;
        }

        private UdaFunctionInfo()
        {
            LibraryId = string.Empty;
        }

        /// <summary>
        /// LibraryId is also part of Equals and GetHashCode.
        /// </summary>
        public string LibraryId { get; set; } // If empty string there is no prefix.

        public string FunctionName
        {
            get
            {
                return mFunctionName;
            }
        }

        /// <summary>
        /// LibraryId "lib" and name "f" give "lib:f"; a null or empty id gives just "f".
        /// </summary>
        public string FullName
        {
            get
            {
                if (String.IsNullOrEmpty(LibraryId))
                {
                    return FunctionName;
                }
                
                return LibraryId + ":" + FunctionName;
            }
        }

        /// <summary>
        /// Counted from the types, so descriptors built from reflection also report their
        /// parameters.
        /// </summary>
        public int NumParameters
        {
            get
            {
                return mParameterTypes.Count;
            }
        }

        public string ReturnValueDescription
        {
            get
            {
                return mReturnValueDescription;
            }
        }

        public string Signature
        {
            get
            {
                // Start with name and parenthesis. 
                string signature = this.FullName + "(";

                // Now add the parameter types but first get rid of the "System" prefix. 
                foreach (Type parameterType in this.mParameterTypes)
                {
                    // Type.ToString gives "System.Double" and "System.Double[]" for the two
                    // allowed types, so cutting the first seven characters leaves "Double" and
                    // "Double[]".
                    var nonPrefixedStartIndex = "System.".Length;
                    string typeText = parameterType.ToString().Substring(nonPrefixedStartIndex, parameterType.ToString().Length - nonPrefixedStartIndex);
                    signature = signature + typeText + ",";
                }

                // Removes the trailing comma: with those two parameters the result is
                // "lib:f(Double,Double[])", and with none it is "lib:f()".
                signature = signature.TrimEnd(ArgumentSeparator) + ")";

                return signature;
            }
        }

        public string ParameterDescriptions
        {
            get
            {
                return mParameterDescriptions;
            }
        }

        /// <summary>
        ///   <para>
        ///  This property returns true if any argument is neither a valid number (convertible to a double) nor a potential variable.  Otherwise it returns false.</para></summary>
        public bool ArgumentError
        {
            // Each scalar argument is checked as a whole. Each array argument has its brackets
            // stripped and is split on commas, and every element is checked. "[1,x]" passes, while
            // "[]" leaves one empty token, which fails.
            get
            {
                for (int i = 0; i < mParameterTypes.Count; i++)
                {
                    if (mParameterTypes[i] == typeof(double))
                    {
                        if (!IsValidValueOrPotentialVariable(mParameters[i]))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // TrimStart and TrimEnd remove every leading '[' and every trailing ']',
                        // not just one of each.
                        var allText = mParameters[i].TrimStart(ArrayStartChar).TrimEnd(ArrayEndChar);
                        string[] tokens = allText.Split(ArrayElementSeparator);

                        foreach (string t in tokens)
                        {
                            if (!IsValidValueOrPotentialVariable(t))
                            {
                                return true;                               
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        ///   <para>
        ///   This property returns true once SetSignatureError has been called.</para>
        /// </summary>
        public bool SignatureError
        {
            get
            {
                return mSignatureError;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The exact type check means an instance of a derived class is never equal to this one.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(UdaFunctionInfo)) return false;
            return Equals((UdaFunctionInfo)obj);
        }

        /// <summary>
        /// Unlike Signature, the full type names are kept, giving for example
        /// "lib:f(System.Double,System.Double[])".
        /// </summary>
        public override string ToString()
        {
            string functionText = this.FullName + "(";
            foreach (Type parameterType in mParameterTypes)
            {
                functionText = functionText + parameterType + ",";
            }

            functionText = functionText.TrimEnd(ArgumentSeparator) + ")";
            return functionText;
        }
        
        /// <summary>
        /// Combines the same fields that Equals compares, multiplying by 397 before each XOR, so
        /// equal descriptors get equal hashes. A null name or id counts as 0.
        /// </summary>
        public override int GetHashCode()
        {
            int result = mFunctionName != null ? mFunctionName.GetHashCode() : 0;
            result = (result * 397) ^ (LibraryId != null ? LibraryId.GetHashCode() : 0);
            foreach (Type parameterType in mParameterTypes)
            {
                result = (result * 397) ^ parameterType.GetHashCode();
            }
            return result;
        }

        /// <summary>
        /// An out-of-range index throws from the List indexer.
        /// </summary>
        public Type GetParameterType(int parameterIndex)
        {
            return mParameterTypes[parameterIndex];
        }

        /// <summary>
        /// Use this in preference ov explicit tests.
        /// </summary>
        /// <param name="parameterIndex"></param>
        /// <returns></returns>
        public string GetScalarParameter(int parameterIndex)
        {
            // Only the upper bound is checked here; a negative index throws from the List indexer
            // instead. The message reports the count of argument texts.
            if (parameterIndex >= mParameterTypes.Count)
            {
                throw new ArgumentException("For UdaFunction " + mFunctionName + ", Parameter index " + parameterIndex + " requested but parameter count = " + mParameters.Count);
            }

            // The message assumes the other type is double[], which holds because only double and
            // double[] are ever stored.
            if (mParameterTypes[parameterIndex] != typeof (double))
            {
                throw new ArgumentException("For UdaFunction " + mFunctionName + ", Parameter index " + parameterIndex + ", Double requested but type is Double[]");
            }
            
            return mParameters[parameterIndex];
        }

        /// <summary>
        /// Use this in preference ov explicit tests.
        /// </summary>
        /// <param name="parameterIndex"></param>
        /// <returns></returns>
        public string[] GetArrayParameter(int parameterIndex)
        {
            if (parameterIndex >= mParameterTypes.Count)
            {
                throw new ArgumentException("For UdaFunction " + mFunctionName + ", Parameter index " + parameterIndex + " requested but parameter count = " + mParameters.Count);
            }
            if (mParameterTypes[parameterIndex] != typeof(double[]))
            {
                throw new ArgumentException("For UdaFunction " + mFunctionName + ", Parameter index " + parameterIndex + ", Double[] requested but type is Double");
            }
            
            // Brackets are stripped, then the text is split on commas with spaces kept: "[1, 2]"
            // gives "1" and " 2".
            var allText = mParameters[parameterIndex].TrimStart(ArrayStartChar).TrimEnd(ArrayEndChar);
            return allText.Split(ArrayElementSeparator);
        }


        #region Static Utilities

        /// <summary>
        /// This static method is used to parse the arguments of a Uda command into its components - the individual arguments.
        /// </summary>
        /// <param name="allArgumentText"></param>
        /// <param name="types"></param>
        /// <param name="parameters"></param>
        public static void ParseArguments(string allArgumentText, ref List<Type> types, ref List<string> parameters)
        {
            // Walks the text one character at a time. A comma inside brackets stays in the current
            // argument, while a comma outside ends it. An argument is typed double[] if its text
            // contains '['. For "a,[1,2],3" this adds "a" as double, "[1,2]" as double[] and "3"
            // as double. The results are appended to the given lists, which are not cleared. Null
            // or empty text adds nothing, and ",a" adds an empty double argument before "a".
            bool inArray = false;
            string currentParameterText = string.Empty;

            while (true)
            {
                if (String.IsNullOrEmpty(allArgumentText)) break;

                var nextChar = allArgumentText[0];

                // Same character as nextChar.
                if (allArgumentText[0] == ArgumentSeparator)
                {
                    // The separator for arguments and for array elements is the same comma, so
                    // only this flag tells them apart.
                    if (inArray)
                    {
                        currentParameterText = currentParameterText + nextChar;
                    }
                    else
                    {
                        if (currentParameterText.Contains(ArrayStartChar.ToString()))
                        {
                            types.Add(typeof(double[]));
                        }
                        else
                        {
                            types.Add(typeof(double));
                        }
                        parameters.Add(currentParameterText);
                        currentParameterText = string.Empty;
                    }
                }
                else if (nextChar == ArrayStartChar)
                {
                    inArray = true;
                    currentParameterText = currentParameterText + ArrayStartChar;
                }
                else if (nextChar == ArrayEndChar)
                {
                    // The flag is a plain bool, so the first ']' ends array mode even inside
                    // nested brackets.
                    inArray = false;
                    currentParameterText = currentParameterText + ArrayEndChar;
                }
                else
                {
                    currentParameterText = currentParameterText + nextChar;
                }

                // Dropping the consumed character makes the loop end once the text is empty.
                allArgumentText = allArgumentText.Substring(1); //Eat the first char.
            }

            // The last argument has no trailing comma, so it is added here. A trailing comma
            // leaves empty text, which is skipped, so "a," yields only "a".
            if (!string.IsNullOrEmpty(currentParameterText))
            {
                if (currentParameterText.Contains(ArrayStartChar.ToString()))
                {
                    types.Add(typeof(double[]));
                }
                else
                {
                    types.Add(typeof(double));
                }
                parameters.Add(currentParameterText);
            }
        }
        #endregion

        #endregion

        #region InternalStuff

        /// <summary>
        /// Descriptions, argument texts and the error flag are ignored. A descriptor parsed from
        /// "f(1,[2])" equals a reflected f(double, double[]) that has the same library id.
        /// </summary>
        public bool Equals(UdaFunctionInfo other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            var parameterTypesAreEqual = mParameterTypesAreEqual(mParameterTypes, other.mParameterTypes);

            return Equals(other.mFunctionName, mFunctionName) && Equals(other.LibraryId, LibraryId) && parameterTypesAreEqual;
        }

        public void SetSignatureError()
        {
            mSignatureError = true;
        }

        public const char ArgumentSeparator = ',';
        private const char ArrayElementSeparator = ',';
        private const char ArrayEndChar = ']';
        private const char ArrayStartChar = '[';

        #endregion

        #region Private Stuff

        /// <summary>
        /// Trims the text, then rejects a number followed by an operator, accepts a whole-string
        /// number that double.TryParse also accepts, rejects a name followed by an operator, and
        /// accepts anything else that starts with a letter after an optional sign. Examples: "3.5"
        /// and "-2e3" are true, "3 * 4" and "x*2" are false, "x1" is true, and ".5" and "5x" are
        /// false. Null or empty text is false.
        /// </summary>
        public static bool IsValidValueOrPotentialVariable(string valueText)
        {
            if (string.IsNullOrEmpty(valueText))
            {
                return false;
            }

            // Must reject  "3.e8 *" and "-.4e * 4"
            valueText = valueText.Trim(); // do NOT allow extra whitespace on the end - otherwise the assumption afterward that we only have one token will be wrong.
            // The character class holds space, '+', '-', '/' and '*'. Failed matches have length 0
            // and any success here is at least two characters long, so a nonzero Length means a
            // match.
            var expIncomplete = new Regex(@"\A^[+\-]?[0-9]+([.][0-9]+)? *[ +\-/*]+", RegexOptions.Compiled);
            var expAndRealIncomplete = new Regex(@"\A[+\-]?[0-9]+([.][0-9]+)?([Ee][+\-]?[0-9]+) *[ +\-/*]+",
                RegexOptions.Compiled);

            Match m1 = expIncomplete.Match(valueText);
            Match m2 = expAndRealIncomplete.Match(valueText);

            if ((m1.Length != 0) || (m2.Length != 0))
            {
                return false;
            }

            // \A and \Z anchor both ends, so only text made entirely of one number matches.
            var exp = new Regex(@"\A^[+\-]?[0-9]+([.][0-9]+)?\Z", RegexOptions.Compiled);
            var realAndExp = new Regex(@"\A[+\-]?[0-9]+([.][0-9]+)?([Ee][+\-]?[0-9]+)\Z", RegexOptions.Compiled);

            Match m1c = exp.Match(valueText);
            Match m2c = realAndExp.Match(valueText);

            if ((m1c.Length != 0) || (m2c.Length != 0))
            {
                double d;
                return double.TryParse(valueText, out d);
            }

            // we don't allow "x * * x", or "x-- * x"
            var expVarIncomplete = new Regex(@"^[+\-]?[a-zA-Z].* *[ +\-/*]+", RegexOptions.Compiled);
            Match m3 = expVarIncomplete.Match(valueText);
            if (m3.Length != 0)
            {
                return false;
            }

            // After the first letter the rest is unrestricted, so "x(1)" is accepted.
            var expVar = new Regex(@"^[+\-]?[a-zA-Z].*", RegexOptions.Compiled); // "x"
            Match m3a = expVar.Match(valueText);
            if (m3a.Length != 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Internal Utilities

        /// <summary>
        /// Types are compared by position, so the same types in a different order are not equal.
        /// </summary>
        private static bool mParameterTypesAreEqual(IList<Type> lhs, IList<Type> rhs)
        {
            if (lhs.Count != rhs.Count)
            {
                return false;
            }

            for (int i = 0; i < lhs.Count; i++)
            {
                if (lhs[i] != rhs[i])
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
