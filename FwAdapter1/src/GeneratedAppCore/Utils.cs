using System;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.GeneratedAppCore
{
    public static class Utils
    {
        // :MEASure:DATA? <name>, in short or long form, any case.
        private static readonly Regex sMeasureDataCommand = new Regex(@"^\s*:?MEAS(URE)?:DATA\?\s+(?<name>\S.*?)\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Sets all properties from the nodes stored in the xmlImplementation: each child element of the step's
        /// element whose name is a public writable property of the step gets the element's text, converted to
        /// the property's type. A property of a class type is created and filled from the element's own
        /// child elements the same way.
        /// </summary>
        public static void SetPropertiesFromXmlImplementation(object step, IXPathNavigable xmlImplementation)
        {
            if (xmlImplementation == null)
            {
                throw new ArgumentNullException("xmlImplementation");
            }

            var element = xmlImplementation.CreateNavigator();
            // CreateNavigator on a whole document starts at the root node, whose element child is
            // the step's element. Without this move, that element itself would be taken for a
            // property.
            if (element.NodeType == XPathNodeType.Root)
            {
                element.MoveToFirstChild();
            }
            mSetProperties(step, element);
        }

        /// <summary>
        /// The value at the zero-based index of the text split on any of the parse characters, trimmed.
        /// </summary>
        public static string GetParsedValue(string text, string parseCharacters, int zeroBasedIndex, string source)
        {
            var values = GetAllParsedValues(text, parseCharacters);
            if (zeroBasedIndex < 0 || zeroBasedIndex >= values.Length)
            {
                // The message counts values from one, so index 2 reads as value 3.
                throw new ArgumentException("Cannot use value " + (zeroBasedIndex + 1) + " (one-based) of " + source + ": it gave " +
                                            values.Length + " value" + (values.Length == 1 ? string.Empty : "s") +
                                            " split on '" + parseCharacters + "'.");
            }
            return values[zeroBasedIndex];
        }

        /// <summary>
        /// The values of the text split on any of the parse characters, trimmed.
        /// </summary>
        public static string[] GetAllParsedValues(string text, string parseCharacters)
        {
            // Null text splits as empty text, which gives one empty value, so index 0 always
            // exists. Empty entries are kept so indices stay positional: "1, 2,,3" on "," gives
            // "1", "2", "", "3".
            var values = (text ?? string.Empty).Split(parseCharacters.ToCharArray());
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = values[i].Trim();
            }
            return values;
        }

        public static InstrumentConditionInfo CheckInstrumentCondition(IFwComplianceLimits limits, double value)
        {
            var margin = 0.0;
            // Evaluate fills margin through the ref argument; 0 is only its start value.
            var conditionMet = limits.Evaluate(Api.Singletons.Evaluator, value, ref margin);
            // Invariant culture keeps the decimal point a '.' in the message whatever the
            // machine's locale.
            var message = "Value: " + value.ToString(CultureInfo.InvariantCulture) + "\nLimits: " +
                          Api.StaticMethods.MakeLimitSummary(limits.Type, limits.Min, limits.Max);
            return new InstrumentConditionInfo(conditionMet, margin, message);
        }

        /// <summary>
        /// Whether the command is an Infiniium real-time scope's measurement data query, :MEASure:DATA? &lt;name&gt;.
        /// </summary>
        public static bool IsInfiniiumRealtimeMeasureDataCommand(string command)
        {
            return command != null && sMeasureDataCommand.IsMatch(command);
        }

        /// <summary>
        /// The measurement name of a :MEASure:DATA? &lt;name&gt; query.
        /// </summary>
        public static string GetMeasNameFromMeasureDataCommand(string command)
        {
            // Match.Empty has Success false, so a null command raises the same exception as a
            // non-matching one.
            var match = command == null ? Match.Empty : sMeasureDataCommand.Match(command);
            if (!match.Success)
            {
                throw new ArgumentException("Not a :MEASure:DATA? <name> query: " + command);
            }
            return match.Groups["name"].Value;
        }

        private static void mSetProperties(object target, XPathNavigator element)
        {
            var children = element.SelectChildren(XPathNodeType.Element);
            while (children.MoveNext())
            {
                // The iterator's Current moves on the next MoveNext. The clone keeps this element
                // for the nested call and the error message.
                var child = children.Current.Clone();
                var property = mFindWritableProperty(target.GetType(), child.LocalName);
                // Elements that name no public writable property are skipped without error.
                if (property == null)
                {
                    continue;
                }

                try
                {
                    property.SetValue(target, mMakeValue(property.PropertyType, child), null);
                }
                catch (Exception e)
                {
                    // Setters invoked through reflection wrap their exceptions in
                    // TargetInvocationException; the inner one carries the setter's own message.
                    var cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    throw new ArgumentException("Cannot set " + target.GetType().Name + "." + property.Name + " to '" + child.Value + "': " + cause.Message, cause);
                }
            }
        }

        private static object mMakeValue(Type type, XPathNavigator element)
        {
            // Strings keep the element's text as is, whitespace included. Every other type is
            // parsed from the trimmed text.
            if (type == typeof(string))
            {
                return element.Value;
            }

            var text = element.Value.Trim();
            if (type == typeof(bool))
            {
                // bool.Parse takes "true" or "false" in any case, but not "1" or "0".
                return bool.Parse(text);
            }
            if (type == typeof(int))
            {
                return int.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type == typeof(long))
            {
                return long.Parse(text, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                // Enum.Parse here is case-sensitive and takes a member name, a number or
                // comma-separated names.
                return Enum.Parse(type, text);
            }
            // This test must stay after the string test, since string is also a class. The type
            // needs a public parameterless constructor, and the property gets a new object rather
            // than its current one being filled.
            if (type.IsClass)
            {
                var value = Activator.CreateInstance(type);
                mSetProperties(value, element);
                return value;
            }
            // Other value types, double included, are rejected here.
            throw new ArgumentException("properties of type " + type.Name + " cannot be read from XML");
        }

        // The most derived public writable instance property of that name (a derived class may hide a base one).
        private static PropertyInfo mFindWritableProperty(Type type, string name)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var property = current.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null)
                {
                    // The most derived declaration decides. If it has no public setter or is an
                    // indexer, the result is null even when a base class declares a writable
                    // property of that name.
                    return property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 ? property : null;
                }
            }
            return null;
        }
    }
}
