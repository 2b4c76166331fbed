/*
 * Test step that writes the value produced by UdaUseValueStep to a file. It can be restored from
 * XML, where each stored node sets a property, and DoExecute then validates the path, creates its
 * directory, opens the file for overwrite or append according to WriteMode, and writes either
 * every array element on its own line or the scalar as is. The debug message passed in is returned
 * unchanged.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.XPath;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using TestStepLib.Steps;
using Agilent.N5467A.GeneratedAppCore;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    /// <summary>
    /// This class captures most of the methods needed to serialize the widget
    /// to disk and back again.  This class should not need customizing.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UdaWriteFileStep : UdaUseValueStep, IUdaWriteFileStep
    {
        #region Constructors
        public UdaWriteFileStep()
        {
        }


        /// <summary>
        /// Restores the test widget from its xml representation.
        /// </summary>
        /// <param name="xmlImplementation">The xml implementation.</param>
        public UdaWriteFileStep(IXPathNavigable xmlImplementation)
        {
            // A null document is rejected outright rather than leaving a step with no properties
            // set.
            if (xmlImplementation == null)
            {
                throw new ArgumentException("While restoring a UdaWriteFileStep, encountered a null xmlImplementation.");
            }

            // Automatically sets all properties from the nodes stored in the xmlImplementation.
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }
        #endregion

        #region Fields

        private string mOutputFullPath;
        private WriteFileMode mWriteMode;

        #endregion

        #region Properties To Support Serialization

        /// <summary>
        /// Gets or sets the full path to the output file.
        /// </summary>
        public string OutputFullPath
        {
            // Variables in the path are substituted on each read, so the checks and the open in
            // DoExecute each resolve it again.
            get { return Api.Singletons.Evaluator.SubstituteVars(mOutputFullPath); }
            set { mOutputFullPath = value; }
        }

        /// <summary>
        /// Gets or sets the write mode.
        /// </summary>
        public string WriteMode
        {
            get { return mWriteMode.ToString(); }
            // Enum.Parse throws on text that names no WriteFileMode, so a bad mode fails as soon
            // as it is set.
            set { mWriteMode = (WriteFileMode)Enum.Parse(typeof(WriteFileMode), value); }
        }

        #endregion

        public override string DoExecute(string result, string scalarToWrite, double[] doubleArrayToWrite, string[] stringArrayToWrite)
        {
            // sanity-check directory
            if (string.IsNullOrEmpty(OutputFullPath))
            {
                throw new ArgumentException("Path in WriteFileStep is null or empty");
            }

            string directory = Path.GetDirectoryName(OutputFullPath);
            // Path.GetDirectoryName returns an empty string for a bare file name such as "out.txt"
            // and null for a root, so both are rejected; "C:\logs\out.txt" yields "C:\logs", which
            // is created if missing.
            if (string.IsNullOrEmpty(directory))
            {
                throw new ArgumentException("Path in WriteFileStep does not contain at least one directory");
            }

            Directory.CreateDirectory(directory);

            // do write
            StreamWriter output = null;
            bool appendToFile;
            // Both append modes open the file for appending; they differ only in whether a newline
            // is written first.
            switch (mWriteMode)
            {
                case WriteFileMode.OverwriteFile:
                    appendToFile = false;
                    break;
                case WriteFileMode.AppendOnNewLine:
                case WriteFileMode.AppendOnCurrentLine:
                    appendToFile = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            try
            {
                IEnumerable enumerableObject = null;
                double numIterations = 0;
                output = new StreamWriter(OutputFullPath, appendToFile);
                // Doubles take precedence over strings when both arrays are set; with neither, the
                // scalar is written.
                if (doubleArrayToWrite != null)
                {
                    enumerableObject = doubleArrayToWrite;
                    numIterations = doubleArrayToWrite.Length;
                }
                else if (stringArrayToWrite != null)
                {
                    enumerableObject = stringArrayToWrite;
                    numIterations = stringArrayToWrite.Length;
                }

                if (mWriteMode == WriteFileMode.AppendOnNewLine)
                {
                    output.WriteLine();
                }
                if (enumerableObject != null)
                {
                    var index = 0;
                    foreach (var val in enumerableObject)
                    {
                        // Progress is reported every 500000 values as a fraction of the total,
                        // e.g. 0 then 0.5 for a million values; numIterations is a double, so the
                        // division is not integer division.
                        if (index % 500000 == 0)
                        {
                            var progress = index/numIterations;
                            Api.Singletons.RunManager.TestStepProgress = progress;
                        }
                        index++;
                        // Each array value gets its own line, while the scalar below is written
                        // with no trailing newline.
                        output.WriteLine(val);
                    }
                }
                else
                {
                    output.Write(scalarToWrite);
                }
            }
            finally
            {
                // clean up
                if (output != null)
                {
                    output.Close();
                }
            }

            // The incoming debug message, not anything about the file, is what this returns.
            return result;
        }
    }
}
