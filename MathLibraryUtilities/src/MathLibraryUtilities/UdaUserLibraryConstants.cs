/*
 * Holds a required class name and namespace name as string constants.
 */
namespace Agilent.N5467A.MathLibraryUtilities
{
    public static class Constants
    {
        public const string RequiredClassName = "UdaMathLibrary";
        public const string RequiredNamespaceName = "N5467A.UdaUserLibrary";
    }
}
