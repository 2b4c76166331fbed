using System;
using System.Collections.Generic;
using System.Text;

namespace Agilent.N5467A.Basics
{
    public static class BasicStringUtils
    {
        /// <summary>
        /// The text ending in exactly one instance of the character.
        /// </summary>
        public static string TerminateStringWithOneInstanceOf(string text, char terminator)
        {
            // Every trailing terminator is trimmed first, so "a;;" and "a" both become "a;", and
            // an empty text becomes just the terminator.
            return text.TrimEnd(terminator) + terminator;
        }

        /// <summary>
        /// Replaces each delimited token (for example %SCRIPTS%) by the replacement text, except the tokens that
        /// start with one of the variable prefixes (for example "%CFG:"), which stay as they are.
        /// </summary>
        public static string ReplaceDelimitedSubstring(char delimiter, List<string> variablePrefixes, string text, string replacement)
        {
            // Null or empty text comes back unchanged.
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var result = new StringBuilder();
            var position = 0;
            while (position < text.Length)
            {
                var start = text.IndexOf(delimiter, position);
                // A delimiter with no closing partner ends the scan, and the rest is copied as it
                // is, delimiter included.
                var end = start < 0 ? -1 : text.IndexOf(delimiter, start + 1);
                if (end < 0)
                {
                    result.Append(text, position, text.Length - position);
                    break;
                }

                result.Append(text, position, start - position);
                // The token keeps both delimiters, so a prefix can only match if it starts with
                // the delimiter, as "%CFG:" does. For example, "a%X%b" with replacement "R" gives
                // "aRb".
                var token = text.Substring(start, end - start + 1);
                result.Append(mIsVariable(token, variablePrefixes) ? token : replacement);
                // Scanning resumes after the closing delimiter, so "%A%%B%" holds two tokens, not
                // three.
                position = end + 1;
            }
            return result.ToString();
        }

        private static bool mIsVariable(string token, List<string> variablePrefixes)
        {
            foreach (var prefix in variablePrefixes)
            {
                // The match is ordinal and case-sensitive, so "%cfg:x%" is replaced when the
                // prefix is "%CFG:".
                if (token.StartsWith(prefix, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
