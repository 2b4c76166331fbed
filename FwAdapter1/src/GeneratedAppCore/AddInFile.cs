/*
 * Reads and checks the add-in's XML file and keeps its values as read-only properties. Load
 * requires the file to exist and its root element to be AddIn. It reads four required child
 * elements through mRequiredText, then collects each MathLibrary element's Id and Path into a
 * dictionary keyed by Id, with each path resolved against the file's own folder. Any missing,
 * empty, unparsable or duplicate entry ends the load with an exception, so a returned object has
 * all four values set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Agilent.N5467A.Basics;

namespace Agilent.N5467A.GeneratedAppCore
{
    /// <summary>
    /// The add-in's file (AddIn.xml):
    /// <code>
    /// &lt;AddIn&gt;
    ///   &lt;Name&gt;My Add-In&lt;/Name&gt;
    ///   &lt;Version&gt;1.2.0.0&lt;/Version&gt;
    ///   &lt;MinimumCompatibleVersion&gt;1.0.0.0&lt;/MinimumCompatibleVersion&gt;
    ///   &lt;BuildProductType&gt;Fsl14&lt;/BuildProductType&gt;
    ///   &lt;MathLibrary Id="um" Path="UdaMathLibrary.dll"/&gt;
    /// &lt;/AddIn&gt;
    /// </code>
    /// Any number of MathLibrary elements; a relative dll path is relative to the file's folder.
    /// </summary>
    internal class AddInFile
    {
        /// <summary>
        /// Filled only inside Load, keyed by the trimmed Id with the default case-sensitive
        /// comparer, so 'um' and 'UM' count as two different libraries.
        /// </summary>
        private readonly Dictionary<string, string> mMathLibraryPaths = new Dictionary<string, string>();

        /// <summary>
        /// Private so that instances come only from Load, which fills and checks every value.
        /// </summary>
        private AddInFile()
        {
        }

        public string Name { get; private set; }

        public Version Version { get; private set; }

        public Version MinimumCompatibleVersion { get; private set; }

        public GeneratedProductType BuildProductType { get; private set; }

        /// <summary>
        /// The full path of each user math library dll, by library id.
        /// </summary>
        public Dictionary<string, string> MathLibraryPaths
        {
            get { return mMathLibraryPaths; }
        }

        public static AddInFile Load(string fullPath)
        {
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException("The add-in file is missing: " + fullPath, fullPath);
            }

            // A null XmlResolver means external references in the document, such as a DTD, are not
            // fetched while loading.
            var document = new XmlDocument { XmlResolver = null };
            document.Load(fullPath);
            var root = document.DocumentElement;
            if (root == null || root.Name != "AddIn")
            {
                throw new FormatException(fullPath + ": the root element must be AddIn.");
            }

            var addIn = new AddInFile
                {
                    Name = mRequiredText(root, "Name", fullPath),
                    Version = new Version(mRequiredText(root, "Version", fullPath)),
                    MinimumCompatibleVersion = new Version(mRequiredText(root, "MinimumCompatibleVersion", fullPath)),
                    BuildProductType = (GeneratedProductType)Enum.Parse(typeof(GeneratedProductType), mRequiredText(root, "BuildProductType", fullPath)),
                };

            // GetFullPath comes first so that a relative fullPath still gives an absolute folder:
            // 'data\AddIn.xml' read from C:\App gives C:\App\data.
            var folder = Path.GetDirectoryName(Path.GetFullPath(fullPath));
            // A bare name in SelectNodes matches only direct children of AddIn, so a MathLibrary
            // element nested deeper is not read.
            foreach (XmlElement library in root.SelectNodes("MathLibrary"))
            {
                var id = library.GetAttribute("Id").Trim();
                var path = library.GetAttribute("Path").Trim();
                if (id.Length == 0 || path.Length == 0)
                {
                    throw new FormatException(fullPath + ": each MathLibrary needs an Id and a Path.");
                }
                if (addIn.mMathLibraryPaths.ContainsKey(id))
                {
                    throw new FormatException(fullPath + ": more than one MathLibrary with the Id '" + id + "'.");
                }
                // Path.Combine keeps a rooted Path as it is; a relative one joins the folder, e.g.
                // C:\App\data with UdaMathLibrary.dll gives C:\App\data\UdaMathLibrary.dll.
                addIn.mMathLibraryPaths[id] = Path.Combine(folder, path);
            }

            return addIn;
        }

        /// <summary>
        /// Takes the first direct child of that name, so a later duplicate is not read; text of
        /// only whitespace counts as missing.
        /// </summary>
        private static string mRequiredText(XmlElement root, string elementName, string fullPath)
        {
            var node = root.SelectSingleNode(elementName);
            var text = node == null ? string.Empty : node.InnerText.Trim();
            if (text.Length == 0)
            {
                throw new FormatException(fullPath + ": the element " + elementName + " is missing or empty.");
            }
            return text;
        }
    }
}
