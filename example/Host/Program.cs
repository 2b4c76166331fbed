using System;
using System.IO;
using Agilent.N5467A.FwAdapter1;
using AgilentATE.Framework;
using AgtAppUtilClass.Utilities;
using TestStepLib;
using TestStepLib.Test;

namespace N5467A.ExampleHost
{
    /// <summary>
    /// Does what the framework does with a UDA add-in: points its data folders at the folder given on the
    /// command line, creates AppEvents and raises the events of app start, a run of the "User Defined"
    /// test group and app exit. What the add-in does is printed by the framework stand-in.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Host.exe <add-in data folder>");
                return 2;
            }

            var folder = Path.GetFullPath(args[0]);
            var settings = Settings.GetInstance();
            settings.ApplicationDataDir = folder;
            settings.ApplicationDataUdaDir = folder;
            settings.ApplicationDataAppDir = folder;
            settings.ProgramFilesAppDir = folder;

            var events = new AppEvents();
            events.OnNeedUserDefinedAppInfo();
            Console.WriteLine("Add-in: " + FW.AppInfo.UdaAddInName + " " + FW.AppInfo.UdaAddInUserDefinedVersion);
            events.OnAppStartup();
            events.OnAppStarted();
            Console.WriteLine("Project access: " + events.OnLoadAddInProject(FW.AppInfo.UdaAddInName, FW.AppInfo.UdaAddInUserDefinedVersion));
            events.OnStartingTrial();
            mRaise(() => events.OnStartingTestGroup("User Defined", 1));
            if (!sRunAborted)
            {
                mRaise(events.OnUserDefinedTestGroupEnded);
            }
            mRaise(events.OnRunEnded);
            mRaise(events.OnAppExit);
            return 0;
        }

        private static bool sRunAborted;

        // The framework reports what a run event's steps throw as the end of that test and goes on with the run;
        // an aborted run starts no further test group.
        private static void mRaise(Action runEvent)
        {
            try
            {
                runEvent();
            }
            catch (AbortRunException e)
            {
                sRunAborted = true;
                Console.WriteLine("[Run] Run aborted: " + e.Message);
            }
            catch (AbortTestException e)
            {
                Console.WriteLine("[Run] Test aborted: " + e.Message);
            }
            catch (UserCancelledTestException e)
            {
                Console.WriteLine("[Run] Test cancelled: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("[Run] Test failed: " + e.Message);
            }
        }
    }
}
