using System;
using System.IO;
using Agilent.N5467A.FwAdapter1;
using N5467A.UdaUserLibrary;
using TestStepLib;

namespace Agilent.N5467A.Tests
{
    /// <summary>
    /// Starts the add-in as the framework does: a data folder holding AddIn.xml (with the example user math
    /// library as "um") and, when given, config/run.xml; the framework's data folders pointed at it; AppEvents
    /// created and asked for the add-in's information. The console's output is captured and its input given.
    /// </summary>
    public sealed class AddInHarness : IDisposable
    {
        /// <summary>
        /// Console is process-wide, so the original streams are kept for Dispose to put back.
        /// </summary>
        private readonly StringWriter mOutput = new StringWriter();
        private readonly TextWriter mOriginalOut = Console.Out;
        private readonly TextReader mOriginalIn = Console.In;

        public AddInHarness(string productType = "Fsl14", string runEvents = null, string version = "1.2.0.0", string minimumVersion = "1.1.0.0")
        {
            // A fresh GUID folder keeps harnesses from sharing files.
            Folder = Path.Combine(Path.GetTempPath(), "n5467a-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "config"));
            // The math library path is the loaded UdaMathLibrary assembly, so "um:" calls resolve
            // to it.
            File.WriteAllText(Path.Combine(Folder, "AddIn.xml"),
                "<AddIn><Name>Test Add-In</Name><Version>" + version + "</Version><MinimumCompatibleVersion>" + minimumVersion +
                "</MinimumCompatibleVersion><BuildProductType>" + productType + "</BuildProductType><MathLibrary Id=\"um\" Path=\"" +
                typeof(UdaMathLibrary).Assembly.Location + "\" /></AddIn>");
            // Without runEvents no run.xml is written, and the run events then print nothing.
            if (runEvents != null)
            {
                File.WriteAllText(Path.Combine(Folder, "config", "run.xml"),
                    "<RunOptions xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><RunEvents>" + runEvents + "</RunEvents></RunOptions>");
            }

            // All four data folders are the same folder, so the add-in finds AddIn.xml and
            // config/run.xml wherever it looks.
            var settings = Settings.GetInstance();
            settings.ApplicationDataDir = Folder;
            settings.ApplicationDataUdaDir = Folder;
            settings.ApplicationDataAppDir = Folder;
            settings.ProgramFilesAppDir = Folder;

            // Output is captured and empty input is set before AppEvents exists, so startup output
            // lands in Output and a prompt reads end of input instead of waiting on the real
            // console.
            Console.SetOut(mOutput);
            Answer(string.Empty);
            Events = new AppEvents();
            Events.OnNeedUserDefinedAppInfo();
        }

        public string Folder { get; private set; }

        public AppEvents Events { get; private set; }

        /// <summary>What the framework stand-in printed so far.</summary>
        public string Output
        {
            get { return mOutput.ToString(); }
        }

        /// <summary>The lines the user types at the stand-in's prompts.</summary>
        public void Answer(string lines)
        {
            // Each call replaces the whole input, and unread lines of an earlier answer are
            // dropped.
            Console.SetIn(new StringReader(lines));
        }

        /// <summary>A run event's step container holding the given steps' XML.</summary>
        public static string Container(string steps)
        {
            // The xsi prefix used here is declared on the RunOptions root that the constructor
            // writes.
            return "<Step xsi:type=\"TestStepContainer\">" + steps + "</Step>";
        }

        public void Dispose()
        {
            Console.SetOut(mOriginalOut);
            Console.SetIn(mOriginalIn);
            // The delete is recursive, so files that steps wrote into the folder go with it.
            Directory.Delete(Folder, true);
        }
    }
}
