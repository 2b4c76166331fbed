/*
 * Checks how a user math library collects its functions and properties, runs them and reports
 * failures. Initialize takes the library id that starts every signature. After that the library
 * lists its members as info objects, and ExecuteFunction and GetPropertyValue find a member by
 * matching the signature of a UdaFunctionInfo or UdaPropertyInfo, built from call text, against
 * those lists. A nested library with mixed members shows which members are kept and how a throwing
 * getter is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.N5467A.MathLibraryUtilities;
using N5467A.UdaUserLibrary;
using Xunit;

namespace Agilent.N5467A.Tests
{
    public class MathLibraryUtilitiesTests
    {
        /// <summary>
        /// Initialize runs before any listing or lookup, since its id starts every signature, as in
        /// lib:Mean(Double[]).
        /// </summary>
        private static IMathLibrary mMakeLibrary(string id)
        {
            var library = new UdaMathLibrary();
            library.Initialize(id);
            return library;
        }

        [Fact]
        public void InitializeListsConformingFunctionsAndPropertiesWithDescriptions()
        {
            var library = mMakeLibrary("lib");

            var functions = library.GetFunctionInfosForAllLibraries();
            // A signature is the id, a colon, the name and the short parameter type names; sorting
            // makes the comparison independent of listing order.
            Assert.Equal(new[] { "lib:Mean(Double[])", "lib:ToDbm(Double,Double)" }, functions.Select(f => f.Signature).OrderBy(s => s));
            var toDbm = functions.Single(f => f.FunctionName == "ToDbm");
            Assert.Equal("The power in dBm", toDbm.ReturnValueDescription);
            Assert.Equal("volts: RMS voltage; ohms: load", toDbm.ParameterDescriptions);

            var property = Assert.Single(library.GetPropertyInfosForAllLibraries());
            Assert.Equal("lib:ReferenceImpedance", property.Signature);
            Assert.Equal("The reference impedance in ohms", property.ValueDescription);
        }

        [Fact]
        public void NonConformingMembersAreLeftOut()
        {
            var library = new NonConformingLibrary();
            library.Initialize("x");

            // Only Good is kept: WrongReturn returns int, WrongParameter takes a string and
            // NoAttribute lacks the attribute; the double property Broken is listed even though
            // its getter throws, while the int property WrongType is not.
            Assert.Equal(new[] { "x:Good(Double)" }, library.GetFunctionInfosForAllLibraries().Select(f => f.Signature));
            Assert.Equal(new[] { "x:Broken" }, library.GetPropertyInfosForAllLibraries().Select(p => p.Signature));
        }

        [Fact]
        public void ExecuteFunctionRunsTheFunctionFoundThroughParsedCallText()
        {
            var library = mMakeLibrary("lib");

            // The brackets in the call text make one array argument, so the signature is
            // lib:Mean(Double[]); the values come from the list, giving (1 + 2 + 6) / 3 = 3.
            var call = new UdaFunctionInfo("lib", "Mean", "[1,2,6]");
            var value = library.ExecuteFunction(call, new List<object> { new[] { 1.0, 2.0, 6.0 } });

            Assert.Equal(3.0, value);
            Assert.Equal(50.0, library.GetPropertyValue(new UdaPropertyInfo("lib", "ReferenceImpedance", typeof(double))));
        }

        [Fact]
        public void UnknownOrFailingMembersGiveArgumentExceptionsNamingTheSignature()
        {
            var library = mMakeLibrary("lib");

            // The unbracketed 1 makes a scalar argument, so the lookup asks for lib:Mean(Double),
            // which does not exist.
            var unknown = Assert.Throws<ArgumentException>(() => library.ExecuteFunction(new UdaFunctionInfo("lib", "Mean", "1"), new List<object> { 1.0 }));
            Assert.Equal("Unknown function 'lib:Mean(Double)'", unknown.Message);

            // Here the signature matches, but Mean throws on the empty array; its own message
            // follows the wrapping text after a newline.
            var failing = Assert.Throws<ArgumentException>(() => library.ExecuteFunction(new UdaFunctionInfo("lib", "Mean", "[x]"), new List<object> { new double[0] }));
            Assert.StartsWith("Error executing user function 'lib:Mean(Double[])':\nMean of no values", failing.Message);

            var property = Assert.Throws<ArgumentException>(() => library.GetPropertyValue(new UdaPropertyInfo("lib", "Gain", typeof(double))));
            Assert.Equal("Unknown Property 'lib:Gain'", property.Message);

            var throwing = new NonConformingLibrary();
            throwing.Initialize("x");
            // A getter that throws is reported as an ArgumentException naming the property, not as
            // the getter's own exception type.
            var propertyError = Assert.Throws<ArgumentException>(() => throwing.GetPropertyValue(new UdaPropertyInfo("x", "Broken", typeof(double))));
            Assert.StartsWith("Error accessing user Property 'x:Broken'", propertyError.Message);
        }

        [Fact]
        public void ChangeLibraryIdRenamesEveryFunctionAndProperty()
        {
            var library = mMakeLibrary("old");

            // After the rename, every lookup must use the new id as well.
            library.ChangeLibraryId("new");

            Assert.All(library.GetFunctionInfosForAllLibraries(), f => Assert.Equal("new", f.LibraryId));
            Assert.Equal("new:ReferenceImpedance", library.GetPropertyInfosForAllLibraries().Single().FullName);
            Assert.Equal(50.0, library.GetPropertyValue(new UdaPropertyInfo("new", "ReferenceImpedance", typeof(double))));
        }

        [Fact]
        public void UdaFunctionInfoParsesScalarAndArrayArguments()
        {
            // Three arguments: the number 1.5, a bracketed list of three items and the variable
            // name y; items keep their text.
            var info = new UdaFunctionInfo("lib", "f", "1.5,[1,2,x],y");

            Assert.Equal(3, info.NumParameters);
            Assert.Equal("1.5", info.GetScalarParameter(0));
            Assert.Equal(new[] { "1", "2", "x" }, info.GetArrayParameter(1));
            Assert.Equal("y", info.GetScalarParameter(2));
            Assert.Equal("lib:f(Double,Double[],Double)", info.Signature);
            Assert.Equal("lib:f(System.Double,System.Double[],System.Double)", info.ToString());
            Assert.False(info.ArgumentError);
            // A call with other values but the same shape is found in the set, so equality and
            // hashing follow the signature rather than the argument text.
            Assert.Contains(new UdaFunctionInfo("lib", "f", "2,[3],z"), new HashSet<UdaFunctionInfo> { info });

            // Reading an argument as the wrong kind, or past the last index, throws.
            Assert.Throws<ArgumentException>(() => info.GetScalarParameter(1));
            Assert.Throws<ArgumentException>(() => info.GetArrayParameter(0));
            Assert.Throws<ArgumentException>(() => info.GetScalarParameter(3));
        }

        /// <summary>
        /// Each line holds an argument that is not a lone number or name: a dangling operator, a
        /// repeated operator, an empty item between commas, or such an item inside brackets.
        /// </summary>
        [Theory]
        [InlineData("3 *")]
        [InlineData("x * * x")]
        [InlineData("1,,2")]
        [InlineData("[1,3 *]")]
        public void ArgumentErrorFlagsArgumentsThatAreNeitherNumbersNorVariables(string arguments)
        {
            Assert.True(new UdaFunctionInfo("lib", "f", arguments).ArgumentError);
        }

        /// <summary>
        /// Its members cover each way of breaking the rules for a kept member: wrong return type,
        /// wrong parameter type, no attribute, wrong property type, and a double property whose
        /// getter throws.
        /// </summary>
        public class NonConformingLibrary : UserMathLibraryBase
        {
            /// <summary>
            /// Gives the base class the assembly to read, here the test assembly that holds this
            /// class.
            /// </summary>
            protected override System.Reflection.Assembly GetAssembly()
            {
                return typeof(NonConformingLibrary).Assembly;
            }

            [UdaUserFunction]
            public static double Good(double x)
            {
                return x;
            }

            [UdaUserFunction]
            public static int WrongReturn(double x)
            {
                return 0;
            }

            [UdaUserFunction]
            public static double WrongParameter(string x)
            {
                return 0;
            }

            public static double NoAttribute(double x)
            {
                return x;
            }

            [UdaUserProperty]
            public static int WrongType
            {
                get { return 1; }
            }

            [UdaUserProperty]
            public static double Broken
            {
                get { throw new InvalidOperationException("broken"); }
            }
        }
    }
}
