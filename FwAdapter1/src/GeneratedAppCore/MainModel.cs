using System;
using System.IO;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1;

namespace Agilent.N5467A.GeneratedAppCore
{
    /// <summary>
    /// The add-in's model behind the framework's events. Creating it hands the framework adapter to Api.
    /// </summary>
    public class MainModel
    {
        /// <summary>
        /// Static initializers run in textual order, so sMathModel is already built when it is
        /// passed to the StringModel below.
        /// </summary>
        private static readonly MathModel sMathModel = new MathModel();
        private static readonly StringModel sStringModel = new StringModel(sMathModel);
        private static AddInFile sAddIn;

        public MainModel()
        {
            // Each new MainModel hands Api a new Adapter, replacing the one set before.
            Api.SetAdapter(new Adapter());
        }

        public static IMathModel MathLibraryExecutor
        {
            get { return sMathModel; }
        }

        public static IStringModel StringLibraryExecutor
        {
            get { return sStringModel; }
        }

        public GeneratedProductType BuildProductType
        {
            get { return AddIn.BuildProductType; }
        }

        /// <summary>
        /// The add-in's file, read on first use if the framework has not asked for the add-in's information yet.
        /// </summary>
        internal static AddInFile AddIn
        {
            get
            {
                // If the load throws, sAddIn stays null and the next access tries again.
                if (sAddIn == null)
                {
                    mLoadAddIn();
                }
                return sAddIn;
            }
        }

        public Version GetMinimumCompatibleAddInVersion()
        {
            return AddIn.MinimumCompatibleVersion;
        }

        /// <summary>
        /// The framework's first event: (re)reads the add-in's file and gives the framework its name and version.
        /// </summary>
        public void OnNeedUserDefinedAppInfo()
        {
            // The file is always reloaded here, even if it was already read. The new AddInFile
            // instance makes MathModel reload its libraries on next use.
            mLoadAddIn();
            Api.Singletons.AppInfo.UdaAddInName = sAddIn.Name;
            Api.Singletons.AppInfo.UdaAddInUserDefinedVersion = sAddIn.Version;
        }

        public void OnAppStartup()
        {
            Api.StaticMethods.SetUserMsgUdaFlag();
            Api.StaticMethods.UdaConsoleAppStepOnAppStartup();
        }

        public void OnAppStarted()
        {
        }

        public void OnUserDebugModeChanged(bool isDebugMode)
        {
        }

        public void OnConfigChanging(string variableName, string newValue)
        {
        }

        public void OnStartingTrial()
        {
        }

        public void OnAppExit()
        {
            Api.StaticMethods.UdaConsoleAppStepOnAppExit();
        }

        private static void mLoadAddIn()
        {
            var settings = Api.Singletons.Settings;
            // A missing file raises FileNotFoundException and a malformed one FormatException,
            // both from AddInFile.Load.
            sAddIn = AddInFile.Load(Path.Combine(settings.ApplicationDataUdaDir, settings.UserDefinedAddInConfigFileName));
        }
    }
}
