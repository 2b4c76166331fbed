/*
 * Provides static math functions and a constant property, tagged with UDA attributes, and hands
 * its own assembly to the base class through GetAssembly.
 */
using System;
using System.Linq;
using System.Reflection;
using Agilent.N5467A.MathLibraryUtilities;

namespace N5467A.UdaUserLibrary
{
    /// <summary>
    /// The example user math library: UDA expressions call its functions as libraryId:function(args).
    /// </summary>
    public class UdaMathLibrary : UserMathLibraryBase
    {
        protected override Assembly GetAssembly()
        {
            return typeof(UdaMathLibrary).Assembly;
        }

        [UdaUserFunction(ReturnValueDescription = "The power in dBm", ParameterDescriptions = "volts: RMS voltage; ohms: load")]
        public static double ToDbm(double volts, double ohms)
        {
            // Converts RMS volts across a load to power in watts, scales to milliwatts and takes
            // 10·log10; for example 1 V into 50 ohms is 0.02 W, 20 mW, about 13.01 dBm.
            return 10 * Math.Log10(volts * volts / ohms / 1e-3);
        }

        [UdaUserFunction(ReturnValueDescription = "The mean of the values", ParameterDescriptions = "values: the values")]
        public static double Mean(double[] values)
        {
            // Enumerable.Average would throw InvalidOperationException on an empty array, so an
            // ArgumentException is raised first.
            if (values.Length == 0)
            {
                throw new ArgumentException("Mean of no values");
            }
            return values.Average();
        }

        [UdaUserProperty(ValueDescription = "The reference impedance in ohms")]
        public static double ReferenceImpedance
        {
            get { return 50.0; }
        }
    }
}
