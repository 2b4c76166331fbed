/*
 * Marks a method as a library function and holds the descriptions copied into UdaFunctionInfo.
 */
using System;

namespace Agilent.N5467A.MathLibraryUtilities
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UdaUserFunctionAttribute : Attribute
    {
        public string ReturnValueDescription { get; set; }
        public string ParameterDescriptions { get; set; }
    }
}
