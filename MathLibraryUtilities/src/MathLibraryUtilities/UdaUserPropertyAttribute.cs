/*
 * Marks a library property and holds the value description copied into UdaPropertyInfo.
 */
using System;

namespace Agilent.N5467A.MathLibraryUtilities
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class UdaUserPropertyAttribute : Attribute
    {
        public string ValueDescription { get; set; }
    }
}
