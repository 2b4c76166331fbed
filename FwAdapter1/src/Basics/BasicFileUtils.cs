using System.Collections.Generic;
using System.IO;

namespace Agilent.N5467A.Basics
{
    public static class BasicFileUtils
    {
        /// <summary>
        /// The lines of the file, without their line ends.
        /// </summary>
        public static List<string> ReadFileIntoList(string fullPath)
        {
            // Throws if the file is missing; an empty file gives an empty list, never null.
            return new List<string>(File.ReadAllLines(fullPath));
        }
    }
}
