/*
 * Provides two test steps and a hardware-profile adapter for a generated application.
 * UdaConsoleApplicationStep launches an external console program with redirected streams and keeps
 * it in a static table keyed by path, so later steps can send it command lines through standard
 * input. It can also wait for an output line that contains success or failure text. Each launch
 * appends the process name to a log file, which CheckHandleOrphanedConsoleApps reads at startup
 * and exit to find programs still running and ask the user whether to kill them.
 * UdaCommandFileStep resolves a command file beside the executing assembly and hands it to its
 * CmdFileStep base. HardwareProfileAdapter forwards queries by name through
 * Adapter.ExecuteDynamicFwCall and falls back to a fixed or locally computed value when that call
 * throws NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using Agilent.Infiniium;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.GeneratedAppCore;
using Agilent.Infiniium.AppFW.Remote;
using AgtAppUtilClass;
using AgilentATE.Framework;
using TestStepLib.Steps;
using Framework = Agilent.N5467A.FrameworkApi.Framework;
using Utils = Agilent.N5467A.GeneratedAppCore.Utils;

namespace Agilent.N5467A.FwAdapter1
{
  namespace Steps
  {
    [Obfuscation(Exclude = true)]
    public class UdaConsoleApplicationStep : TestStep, IUdaConsoleApplicationStep
    {
      /// <summary>
      /// Name of the launch log. mLogConsoleAppLaunch appends to it under ConsoleAppLogPath, and
      /// CheckHandleOrphanedConsoleApps reads, rewrites or deletes it in whatever directory it is
      /// given.
      /// </summary>
      public const string ConsoleAppLogFileName = "ConsoleAppLaunchLog.txt";
      /// <summary>
      /// Passed to NativeMethods.ShowWindow for the launched process's main window right after
      /// launch; used nowhere else.
      /// </summary>
      private const Int32 SwMinimize = 6;
      /// <summary>
      /// Polling interval in milliseconds for mCheckResponse; a 500 ms timeout therefore means
      /// roughly 50 polls before the time check fires.
      /// </summary>
      public const Int32 TimeoutGranularity = 10;
      private string mConsoleAppLogPath = string.Empty;
      private string mApplicationFullPath;
      private string mArgs;
      private string mCommand;
      /// <summary>
      /// Optional process whose window receives echoed text; null, which ImplementPerformStep
      /// passes, turns all echoing off.
      /// </summary>
      private Process mEchoConsoleProcess;
      private string mFailureResponse;
      private string mFailureText;
      private GeneratedProductType mGeneratedProductType;
      /// <summary>
      /// Response state, reset at the start of each Execute call. mOnDataReceivedFromConsoleApp
      /// writes it from the process's asynchronous read callbacks while mCheckResponse polls the
      /// two flags.
      /// </summary>
      private string mMostRecentResponse;
      private Boolean mResponseContainedFailureText;
      private Boolean mResponseContainedSuccessText;
      private Int32 mSleepInMilliSeconds;
      private string mSuccessResponse;
      private string mSuccessText;
      /// <summary>
      /// Zero or negative means mCheckResponse never times out and waits until matching text is
      /// seen or the user stops the run.
      /// </summary>
      private double mTimeoutInMilliseconds;

      public UdaConsoleApplicationStep()
      {
      }

      /// <summary>
      /// Rebuilds a saved step: properties are set from the XML, so string setters such as
      /// TimeoutInMilliseconds parse their values here and throw on text that does not parse.
      /// </summary>
      public UdaConsoleApplicationStep(IXPathNavigable xmlImplementation)
      {
        if (xmlImplementation == null)
        {
          throw new ArgumentException("While restoring a UdaConsoleApplication, encountered a null xmlImplementation.");
        }

        Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
      }

      #region IUdaConsoleAppStep Members

      public string ApplicationRelativePath { get; set; }

      /// <summary>
      /// SuccessText, FailureText, Command and Args run the stored text through
      /// Evaluator.SubstituteVars on every read, so variables resolve when the value is used, not
      /// when it is stored.
      /// </summary>
      public string SuccessText { get { return Framework.Api.Singletons.Evaluator.SubstituteVars(mSuccessText); } set { mSuccessText = value; } }

      /// <summary>
      /// Stored as a double; Double.Parse throws FormatException for non-numeric text, and the
      /// getter returns the number's default string form.
      /// </summary>
      public string TimeoutInMilliseconds { get { return mTimeoutInMilliseconds.ToString(); } set { mTimeoutInMilliseconds = Double.Parse(value); } }

      public string FailureText { get { return Framework.Api.Singletons.Evaluator.SubstituteVars(mFailureText); } set { mFailureText = value; } }

      public string Command { get { return Framework.Api.Singletons.Evaluator.SubstituteVars(mCommand); } set { mCommand = value; } }

      public string ConsoleAppLogPath { get { return mConsoleAppLogPath; } set { mConsoleAppLogPath = value; } }

      public string Args { get { return Framework.Api.Singletons.Evaluator.SubstituteVars(mArgs); } set { mArgs = value; } }

      /// <summary>
      /// Milliseconds slept in Execute's finally block after each launch or command; Int32.Parse
      /// rejects non-integers.
      /// </summary>
      public string SleepInMilliSeconds { get { return mSleepInMilliSeconds.ToString(); } set { mSleepInMilliSeconds = Int32.Parse(value); } }

      /// <summary>
      /// Enum.Parse here is case-sensitive, and ImplementPerformStep accepts only the names Uda and
      /// App.
      /// </summary>
      public string GeneratedProductType { get { return mGeneratedProductType.ToString(); } set { mGeneratedProductType = (GeneratedProductType) Enum.Parse(typeof (GeneratedProductType), value); } }

      #endregion

      #region ITestStep Members
      
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      public override Boolean ImplementPerformStep()
      {
        String basePath;
        // Chooses the base folder from the product type. For example, type App with relative path
        // Tool\x.exe gives ApplicationDataAppDir\ConsoleApps\Tool\x.exe; any other enum name
        // throws.
        switch (GeneratedProductType)
        {
          case "Uda":
            basePath = Path.Combine(Framework.Api.Singletons.Settings.ApplicationDataUdaDir, "ConsoleApps");
            break;
          case "App":
            basePath = Path.Combine(Framework.Api.Singletons.Settings.ApplicationDataAppDir, "ConsoleApps");
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        var fullPath = Path.Combine(basePath, ApplicationRelativePath);
        // The launch log always goes to ApplicationDataAppDir, even for Uda, which is the same
        // directory OnAppStartup and OnAppExit check for orphans.
        ConsoleAppLogPath = Framework.Api.Singletons.Settings.ApplicationDataAppDir;
        // No echo process is passed, so mWriteEcho and mFlushEcho do nothing for steps run this
        // way. The response string is discarded, and the step reports true unless Execute throws.
        Execute(fullPath, null);
        return true;
      }

      #endregion

      #region IUdaConsoleAppStep Methods
      
      /// <summary>
      /// Launches the program when Command is empty, or else sends Command to the instance already
      /// running, then optionally waits for matching output. Returns the success line if one was
      /// seen, else the failure line, else the last line received, or an empty string when the user
      /// stopped the run. Launching a live tracked instance returns "Already running." without
      /// doing anything.
      /// </summary>
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      public string Execute(string applicationFullPath, Process echoConsoleProcess)
      {
        // Normalizing to an absolute path keeps the sProcesses key the same for different
        // spellings of one file.
        mApplicationFullPath = Path.GetFullPath(applicationFullPath);
        mEchoConsoleProcess = echoConsoleProcess;
        // Per-call response state is cleared so results from an earlier command on the same
        // instance do not carry into this one.
        mMostRecentResponse = String.Empty;
        mSuccessResponse = String.Empty;
        mFailureResponse = String.Empty;
        mResponseContainedFailureText = false;
        mResponseContainedSuccessText = false;

        Process process = null;
        try
        {
          // Null when the path was never launched or its process has exited, because mGetProcess
          // drops exited entries.
          process = mGetProcess(mApplicationFullPath);
          if (String.IsNullOrEmpty(Command))
          {
            if (process != null)
            {
              return "Already running.";
            }
            // Passes the file name without extension, e.g. tool for C:\a\tool.exe, to
            // BasicUtils.KillProcessesWithSameName before the new instance is started.
            BasicUtils.KillProcessesWithSameName(Path.GetFileNameWithoutExtension(mApplicationFullPath));
            // All three standard streams are redirected with no shell, so later steps can write
            // commands to StandardInput and the output events deliver ASCII text.
            process = new Process
              {
                StartInfo =
                  {
                    Arguments = Args,
                    FileName = mApplicationFullPath,
                    WorkingDirectory = Path.GetDirectoryName(mApplicationFullPath),
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.ASCII,
                    StandardErrorEncoding = Encoding.ASCII,
                    CreateNoWindow = true,
                    UseShellExecute = false
                  }
              };
            Framework.Api.StaticMethods.Tell("Launching console app: " + mApplicationFullPath, EMsgType.Info);
            mWriteEcho("> Launch " + mApplicationFullPath + ", Args=\"" + Args + "\"");
            process.Start();
            // Handlers are attached before reading starts, so no line of launch output is raised
            // as an event before this step is listening.
            if (mNeedVerifyResult())
            {
              //Subscribe for OnLaunch:
              mSubscribeToOutput(process);
            }
            // Reading of both streams begins 100 ms after Start.
            Thread.Sleep(100);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Appends the name to the launch log before the process is added to sProcesses;
            // CheckHandleOrphanedConsoleApps later matches these names against running processes.
            mLogConsoleAppLaunch(process.ProcessName);
            NativeMethods.ShowWindow(process.MainWindowHandle, SwMinimize);
            // Registering under the full path lets later steps that carry a Command find this
            // instance.
            mAddProcess(mApplicationFullPath, process);
          }
          else
          {
            // Sending a command needs a live tracked instance; an untracked process with the same
            // name is not used.
            if (process == null)
            {
              throw new ArgumentException("Cannot send a command to the console app: " + mApplicationFullPath + "\n\nReason: Application is not running.");
            }
            var consoleAppName = Path.GetFileNameWithoutExtension(mApplicationFullPath);
            mWriteEcho("> " + Command + " \t[" + consoleAppName + "]");
            if (mNeedVerifyResult())
            {
              //Subscribe for OnCommand:
              mSubscribeToOutput(process);
            }
            // WriteLine appends the line ending that ends the command, and Flush pushes it through
            // the redirected stdin immediately.
            process.StandardInput.WriteLine(Command);
            process.StandardInput.Flush();
          }

          // mCheckResponse throws on failure text or on a success timeout. Reaching the next lines
          // therefore means success was seen, the timeout passed with no success requirement, or
          // the user stopped the run.
          if (mNeedVerifyResult())
          {
            mCheckResponse();
            if (Framework.Api.Singletons.RunManager.UserStopped)
            {
              return String.Empty;
            }
          }

          // Priority of the returned string: the success line, then the failure line, then the
          // last line of any kind.
          if (!String.IsNullOrEmpty(mSuccessResponse))
          {
            return mSuccessResponse;
          }
          if (!String.IsNullOrEmpty(mFailureResponse))
          {
            return mFailureResponse;
          }
          return mMostRecentResponse;
        }
        finally
        {
          // Runs on every exit path that has a process, including the "Already running." return
          // and exceptions from mCheckResponse.
          if (process != null)
          {
            // Detaching matters because the process outlives this call in sProcesses; otherwise
            // this step's handler would keep overwriting its fields on later output.
            if (mNeedVerifyResult())
            {
              // OnFinally, unsubscribe:
              mUnsubscribeFromOutput(process);
            }
            mFlushEcho();
            // The configured pause applies after every launch or command, whether it succeeded or
            // not.
            Thread.Sleep(mSleepInMilliSeconds);
          }
        }
      }

      /// <summary>
      /// Appends one process name per line and creates the directory on first use; the writer is
      /// closed even when WriteLine throws.
      /// </summary>
      private void mLogConsoleAppLaunch(String name)
      {
        StreamWriter writer = null;
        try
        {
          var logFile = Path.Combine(ConsoleAppLogPath, ConsoleAppLogFileName);
          if (!Directory.Exists(ConsoleAppLogPath))
          {
            Directory.CreateDirectory(ConsoleAppLogPath);
          }
          writer = new StreamWriter(logFile, true);
          writer.WriteLine(name);
        }
        finally
        {
          if (writer != null)
          {
            writer.Close();
          }
        }
      }

      /// <summary>
      /// Check for orphaned console app process on app setup.
      /// </summary>
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      public static void OnAppStartup()
      {
        // Startup and exit run the same check, and both look in ApplicationDataAppDir, where
        // ImplementPerformStep writes the log.
        CheckHandleOrphanedConsoleApps(Framework.Api.Singletons.Settings.ApplicationDataAppDir);
      }

      /// <summary>
      /// Check for orphaned console app process on normal exit of the generator itself.
      /// Orphaned processes are killed based on user input. 
      /// </summary>
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      public static void OnAppExit()
      {
        UdaConsoleApplicationStep.CheckHandleOrphanedConsoleApps(Framework.Api.Singletons.Settings.ApplicationDataAppDir);
      }

      #endregion IUdaConsoleAppStep Methods

      #region Private Members

      //Map each UDA user-defined app with its respective console process handle.
      //Maintain the key as the absolute path to avoid confusion between apps w/ the same name.
      private static readonly Dictionary<string, Process> sProcesses = new Dictionary<string, Process>();

      private void mSubscribeToOutput(Process process)
      {
        // The same handler serves stdout and stderr, so failure or success text may come from
        // either stream.
        process.OutputDataReceived += mOnDataReceivedFromConsoleApp;
        process.ErrorDataReceived += mOnDataReceivedFromConsoleApp;
      }

      private void mUnsubscribeFromOutput(Process process)
      {
        process.OutputDataReceived -= mOnDataReceivedFromConsoleApp;
        process.ErrorDataReceived -= mOnDataReceivedFromConsoleApp;
      }

      private static void mAddProcess(string fullPath, Process process)
      {
        // Indexer assignment replaces any earlier entry for the same path instead of throwing on a
        // duplicate key.
        sProcesses[fullPath] = process;
      }

      private static Process mGetProcess(string applicationFullPath)
      {
        if (!sProcesses.ContainsKey(applicationFullPath))
        {
          return null;
        }
        var process = sProcesses[applicationFullPath];
        // An exited process is removed here, so a later launch of that path starts a fresh
        // instance.
        if (process.HasExited)
        {
          sProcesses.Remove(applicationFullPath);
          return null;
        }
        return process;
      }

      /// <summary>
      /// Verification, and with it subscription and waiting, happens only when SuccessText or
      /// FailureText is non-empty after variable substitution.
      /// </summary>
      private Boolean mNeedVerifyResult()
      {
        return mNeedVerifySuccess() || mNeedVerifyFailure();
      }

      private Boolean mNeedVerifyFailure()
      {
        return !String.IsNullOrEmpty(FailureText);
      }

      private Boolean mNeedVerifySuccess()
      {
        return !String.IsNullOrEmpty(SuccessText);
      }

      /// <summary>
      /// Handles each line of stdout or stderr as the process's asynchronous read callbacks raise
      /// it.
      /// </summary>
      private void mOnDataReceivedFromConsoleApp(object o, DataReceivedEventArgs e)
      {
        mMostRecentResponse = e.Data;
        // A null Data marks the end of a stream. Null and empty lines still update
        // mMostRecentResponse and are echoed, but they never match.
        if (String.IsNullOrEmpty(mMostRecentResponse))
        {
          mWriteEcho(">\t" + mMostRecentResponse);
          return;
        }

        // Matching is a case-insensitive substring test: FailureText err matches the line ERROR 5.
        var consoleAppResponse = mMostRecentResponse.ToLower();
        // Failure is tested first, so a line containing both texts counts only as a failure and
        // does not set the success flag.
        if (!String.IsNullOrEmpty(FailureText))
        {
          if (consoleAppResponse.Contains(FailureText.ToLower()))
          {
            //'Error' message
            mFailureResponse = mMostRecentResponse;
            mResponseContainedFailureText = true;
            mWriteEcho(">\t" + mMostRecentResponse);
            return;
          }
        }

        if (!String.IsNullOrEmpty(SuccessText))
        {
          if (consoleAppResponse.Contains(SuccessText.ToLower()))
          {
            //'success' message
            mSuccessResponse = mMostRecentResponse;
            mResponseContainedSuccessText = true;
          }
        }

        mWriteEcho(">\t" + mMostRecentResponse);
      }

      private void mWriteEcho(String message)
      {
        // Echo reaches only a live echo process: its window is brought to the front and the
        // message is typed into it with SendKeys, followed by Enter.
        if (mEchoConsoleProcess != null && !mEchoConsoleProcess.HasExited)
        {
          //This would be a reference to *this*  Infiniium/Infiniium+:
          NativeMethods.SetForegroundWindow(mEchoConsoleProcess.MainWindowHandle);
          SendKeys.SendWait(message + "{Enter}");
        }
      }

      private void mFlushEcho()
      {
        if (mEchoConsoleProcess != null && !mEchoConsoleProcess.HasExited)
        {
          //This would be a reference to *this* Infiniium/Infiniium+:
          NativeMethods.SetForegroundWindow(mEchoConsoleProcess.MainWindowHandle);
          // SendKeys.Flush processes the pending Windows messages, so typed echo text is handled
          // before the step finishes.
          SendKeys.Flush();
        }
      }

      /// <summary>
      /// Polls every TimeoutGranularity ms until failure text is seen (throws), success text is
      /// seen (returns), the timeout passes, or the run is stopped. Example: with SuccessText set,
      /// a 2000 ms timeout and no match, it throws a timeout message naming launch or command once
      /// just over 2000 ms have passed.
      /// </summary>
      private void mCheckResponse()
      {
        var start = DateTime.Now;
        while (true)
        {
          var time = DateTime.Now - start;

          // Failure is checked before success, so if both flags are set by the time of a poll, the
          // step fails.
          if (mNeedVerifyFailure())
          {
            if (mResponseContainedFailureText)
            {
              var message = "ConsoleApp command failed " +
                            "(response contained text: '" +
                            FailureText +
                            "')." +
                            "\nApp: " + mApplicationFullPath +
                            "\nCommand: " + Command +
                            "\nResponse: " + mFailureResponse;
              throw new ArgumentException(message);
            }
          }

          if (mNeedVerifySuccess())
          {
            if (mResponseContainedSuccessText)
            {
              return;
            }
          }

          if (mTimeoutInMilliseconds > 0)
          {
            if (time.TotalMilliseconds > mTimeoutInMilliseconds)
            {
              // Without SuccessText only failure is watched, and passing the timeout with no
              // failure line ends the wait normally.
              if (mNeedVerifySuccess())
              {
                // An empty Command means this wait belongs to a launch; that picks the wording and
                // leaves the Command line out of the message.
                var isLaunchTimeout = String.IsNullOrEmpty(Command);
                var operation = isLaunchTimeout ? "launch" : "command";
                var message = "ConsoleApp " + operation + " timed out " +
                              "(response did not contain text: '" +
                              SuccessText + "' within " +
                              mTimeoutInMilliseconds + "ms)." +
                              "\nApp: " + mApplicationFullPath;
                if (!isLaunchTimeout)
                {
                  message += "\nCommand: " + Command;
                }
                throw new ArgumentException(message);
              }
              return;
            }
          }

          Thread.Sleep(TimeoutGranularity);

          // The user-stop check comes after the sleep, so a stop is noticed within about one
          // polling interval, and Execute then returns an empty string.
          if (Framework.Api.Singletons.RunManager.UserStopped)
          {
            break;
          }
        }
      }

      /// <summary>
      /// Reads the launch log in logFilePath, keeps the names that still match running processes,
      /// and asks the user whether to kill them. The log is deleted when nothing is running or the
      /// user agrees to the kill. On No, the log is rewritten with only the running names, so the
      /// next check asks again.
      /// </summary>
      [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
      public static void CheckHandleOrphanedConsoleApps(String logFilePath)
      {
        //File of name 'ConsoleAppLaunchLog.txt'
        //Logs the name of every console app only after a successful launch ---
        var logFile = Path.Combine(logFilePath, ConsoleAppLogFileName);
        if (!File.Exists(logFile))
        {
          return;
        }
        var orphanedConsoleAppNames = new Collection<string>();
        StreamReader sr = null;
        try
        {
          sr = new StreamReader(logFile);
          while (!sr.EndOfStream)
          {
            var consoleAppName = sr.ReadLine();
            // Each running process with this name adds one entry, so two instances of tool add
            // tool twice and a name with no running instance adds nothing.
            var processes = Process.GetProcessesByName(consoleAppName); //<-- verify if its currently running.
            foreach (var process in processes)
            {
              orphanedConsoleAppNames.Add(process.ProcessName);
            }
          }
          // Closing and nulling the reader inside the try lets the finally block skip a second
          // Close, and releases the file before the writer below reopens it.
          sr.Close();
          sr = null;
        }
        finally
        {
          if (sr != null)
            sr.Close();
        }

        var bDeleteLog = true;
        if (orphanedConsoleAppNames.Count > 0)
        {
          StreamWriter sw = null;
          try
          {
            // Without the append flag the log is overwritten, which drops the names of programs
            // that are no longer running.
            sw = new StreamWriter(logFile);
            foreach (var processName in orphanedConsoleAppNames)
            {
              sw.WriteLine(processName);
            }
          }
          finally
          {
            if (sw != null)
              sw.Close();
          }
          bDeleteLog = mPromptDeleteOrphanedConsoleApps(orphanedConsoleAppNames);
        }

        if (bDeleteLog)
        {
          File.Delete(logFile);
        }
      }

      /// <summary>
      /// Returns true when there is nothing to ask about, or when the user chose Yes and the kill
      /// was carried out; a null collection throws.
      /// </summary>
      private static Boolean mPromptDeleteOrphanedConsoleApps(ICollection<string> managedConsoleAppsCurrentlyRunning)
      {
        if (managedConsoleAppsCurrentlyRunning == null)
        {
          throw new ArgumentNullException("managedConsoleAppsCurrentlyRunning");
        }

        if (managedConsoleAppsCurrentlyRunning.Count <= 0)
        {
          return true;
        }

        // Chooses singular or plural wording: one name gives was/is/it, while two or more give
        // were/are/them.
        var bMulti = managedConsoleAppsCurrentlyRunning.Count > 1;

        var message = "The following console application" + (bMulti ? "s were" : " was") + " launched by a User Defined Application and " + (bMulti ? "are" : "is") + " still running:";

        foreach (var consoleApp in managedConsoleAppsCurrentlyRunning)
        {
          message += "\n\t" + consoleApp;
        }
        message += "\n\nThis will interfere with the remote interface of any User Defined or Compliance application launched on this machine until you reboot.";
        message += "\n\nDo you want to kill " + (bMulti ? "them" : "it") + " now?";
        message += "\n\tClick 'Yes' to KILL " + (bMulti ? "ALL of these processes" : "this process") + " now";
        message += "\n\tClick 'No' if you will manage " + (bMulti ? "these processes" : "this process") + " manually using Windows Task Manager";
        // Button2 makes No the default, so pressing Enter leaves the processes running.
        var dr = Framework.Api.StaticMethods.Ask(
          message,
          "Kill Orphaned Console Application Process" + (bMulti ? "es" : String.Empty) + "?",
          MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2);
        if (dr == DialogResult.Yes)
        {
          // Each name is passed to BasicUtils.KillProcessesWithSameName, so a name repeated for
          // several instances is passed more than once.
          foreach (var consoleApp in managedConsoleAppsCurrentlyRunning)
          {
            BasicUtils.KillProcessesWithSameName(consoleApp);
          }
        }

        return dr == DialogResult.Yes;
      }

      #endregion Private Members
    }

    [Obfuscation(Exclude = true)]
    public class UdaCommandFileStep : CmdFileStep, IUdaCommandFileStep
    {
      public UdaCommandFileStep()
      {
      }

      /// <summary>
      /// Restores a saved step from its XML; TimeoutInMilliseconds is parsed with Int64.Parse
      /// during this.
      /// </summary>
      public UdaCommandFileStep(IXPathNavigable xmlImplementation)
      {
        if (xmlImplementation == null)
        {
          throw new ArgumentException("While restoring a UdaCommandFileStep, encountered a null xmlImplementation.");
        }

        Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
      }

      #region IUdaCmdFileStep Members

      public string FileName { get; set; }

      /// <summary>
      /// Instrument is another name for the inherited Device property; both read and write the same
      /// value.
      /// </summary>
      public string Instrument { get { return Device; } set { Device = value; } }

      //Reveal "Timeout" parameter as "TimeoutInMilliseconds", to pass to 
      //generated app - automatic ui generation
      public string TimeoutInMilliseconds { get { return Timeout.ToString(); } set { Timeout = Int64.Parse(value); } }

      #endregion IUdaCmdFileStep Members

      #region ITestStep Members

      /// <summary>
      /// Resolves FileName under a command folder next to the executing assembly, stores the result
      /// in StepDescriptor and lets CmdFileStep run it. For example, an assembly in C:\App with
      /// FileName setup.txt gives C:\App\command\setup.txt.
      /// </summary>
      public override Boolean ImplementPerformStep()
      {
        var assemblyFullPath = Assembly.GetExecutingAssembly().Location;
        var assemblyDir = Path.GetDirectoryName(assemblyFullPath);

        var cmdFullPath = Path.Combine(assemblyDir, @"command\" + FileName);
        StepDescriptor = cmdFullPath;
        return base.ImplementPerformStep();
      }

      #endregion ITestStep Members
    }
  }

  namespace Singletons
  {
    /// <summary>
    /// Each query member passes a name to Adapter.ExecuteDynamicFwCall and reads element 0 as a
    /// string. Only NotImplementedException selects the fallback, so other errors, such as
    /// FormatException from Boolean.Parse, reach the caller.
    /// </summary>
    public class HardwareProfileAdapter : IFwHardwareProfile
    {
      public string PrimaryInstrumentNickname
      {
        get
        {
          String response = string.Empty;
          try
          {
            response = Adapter.ExecuteDynamicFwCall("PrimaryInstrumentNickname")[0].ToString();
          }
          catch (NotImplementedException)
          {
            // Fallback name used when the call is not implemented.
            response = "Infiniium";
          }

          return response;
        }
      }

      public Boolean UseStandardErrorQuery
      {
        get
        {
          try
          {
            return Boolean.Parse(Adapter.ExecuteDynamicFwCall("UseStandardErrorQuery")[0].ToString());
          }
          catch (NotImplementedException)
          {
            // Fallback is to use the standard error query, whose command text FullErrorQuery falls
            // back to below.
            return true;
          }
        }
      }

      public string FullErrorQuery
      {
        get
        {
          string response = string.Empty;
          try
          {
            response = Adapter.ExecuteDynamicFwCall("FullErrorQuery")[0].ToString();
          }
          catch (NotImplementedException)
          {
            response = ":SYSTEM:ERROR?";
          }

          return response;
        }
      }

      public Version AskForDataBrowseFeatureMinFsl
      {
        // A fixed value not obtained through ExecuteDynamicFwCall; a new Version object is built
        // on each read.
        get { return new Version(1, 17); }
      }

      public Boolean IsScopeApplicationRunningLocally()
      {
        try
        {
          return Boolean.Parse(Adapter.ExecuteDynamicFwCall("IsScopeAppRunningLocally")[0].ToString());
        }
        catch (NotImplementedException)
        {
          // The fallback decides locally with BasicUtils.IsAgilentScope; IsLocalHostAScope and
          // IsLocalHostAnInfiniiumRealTimeScope use the same fallback.
          return BasicUtils.IsAgilentScope();
        }
      }

      public Version GetHostAppMaxSupportedFsl()
      {
        Version retVal;
        try
        {
          var maxString = Adapter.ExecuteDynamicFwCall("AddInInterfaceVersion")[0].ToString();
          // Version(string) needs at least major.minor text such as 1.6; other text throws, and
          // that exception is not caught.
          retVal = new Version(maxString);
        }
        catch (NotImplementedException)
        {
          // 1.0 is the version assumed when the call is not implemented.
          retVal = new Version("1.0");
        }

        return retVal;
      }

      public string MakeFileTransferScpiCommand_RequiresFsl14(IFwSiclAdapter siclAdapter)
      {
        string retVal;
        try
        {
          // The SICL adapter is converted with ClassConverters.ToFwType and passed as the single
          // call argument. The three file-transfer members share this pattern and return an empty
          // string as their fallback.
          var fwSicl = ClassConverters.ToFwType(siclAdapter);
          retVal = Adapter.ExecuteDynamicFwCall("MakeFileTransferScpiCommand", new object[] {fwSicl})[0].ToString();
        }
        catch (NotImplementedException)
        {
          retVal = string.Empty;
        }

        return retVal;
      }

      public string MakeFileTransferDestinationPath_RequiresFsl14(IFwSiclAdapter siclAdapter)
      {
        string retVal;
        try
        {
          var fwSicl = ClassConverters.ToFwType(siclAdapter);
          retVal = Adapter.ExecuteDynamicFwCall("MakeFileTransferDestinationPath", new object[] {fwSicl})[0].ToString();
        }
        catch (NotImplementedException)
        {
          retVal = string.Empty;
        }

        return retVal;
      }

      public string MakeFileTransferScpiQuery_RequiresFsl16(IFwSiclAdapter siclAdapter)
      {
        string retVal;
        try
        {
          var fwSicl = ClassConverters.ToFwType(siclAdapter);
          retVal = Adapter.ExecuteDynamicFwCall("MakeFileTransferScpiQuery", new object[] {fwSicl})[0].ToString();
        }
        catch (NotImplementedException)
        {
          retVal = string.Empty;
        }

        return retVal;
      }

      public Boolean IsLocalHostAScope()
      {
        try
        {
          return Boolean.Parse(Adapter.ExecuteDynamicFwCall("IsLocalHostAScope")[0].ToString());
        }
        catch (NotImplementedException)
        {
          return BasicUtils.IsAgilentScope();
        }
      }

      public Boolean IsLocalHostADcaScope()
      {
        try
        {
          return Boolean.Parse(Adapter.ExecuteDynamicFwCall("IsLocalHostADcaScope")[0].ToString());
        }
        catch (NotImplementedException)
        {
          // Unlike the other host checks, the fallback here is a plain false rather than the local
          // scope check.
          return false;
        }
      }

      public Boolean IsLocalHostAnInfiniiumRealTimeScope()
      {
        try
        {
          return Boolean.Parse(Adapter.ExecuteDynamicFwCall("IsLocalHostAnInfiniiumRealTimeScope")[0].ToString());
        }
        catch (NotImplementedException)
        {
          return BasicUtils.IsAgilentScope();
        }
      }

      public Boolean IsSiclAddressLocal(string siclAddress)
      {
        try
        {
          return Boolean.Parse(Adapter.ExecuteDynamicFwCall("IsSiclAddressLocal", new[] {siclAddress})[0].ToString());
        }
        catch (NotImplementedException)
        {
          // The fallback treats every address as local.
          return true;
        }
      }

      public ScopeVersionContainer GetMinimumScopeVersionInfoForFeature_RequiresFsl15(string featureName)
      {
        ScopeVersionContainer retVal;
        try
        {
          var scopeVersionInfo = Adapter.ExecuteDynamicFwCall("GetMinimumScopeVersionsInfoForFeature", new object[] {featureName})[0].ToString();
          retVal = new ScopeVersionContainer(scopeVersionInfo);
        }
        catch (NotImplementedException)
        {
          retVal = new ScopeVersionContainer();
        }

        return retVal;
      }

      public ScopeVersionContainer GetVersionInfoOfScope_RequiresFsl15(string siclAddress)
      {
        ScopeVersionContainer retVal;
        try
        {
          var scopeVersionInfo = Adapter.ExecuteDynamicFwCall("GetVersionInfoOfScope", new object[] {siclAddress})[0].ToString();
          retVal = new ScopeVersionContainer(scopeVersionInfo);
        }
        catch (NotImplementedException)
        {
          retVal = new ScopeVersionContainer();
        }
        catch (Sicl.SiclIOException)
        {
          retVal = new ScopeVersionContainer();
        }

        return retVal;
      }

      public void SetHardwareProfile(string profile)
      {
        // There is no catch here, so NotImplementedException or any other error from the call
        // reaches the caller, and any returned values are ignored.
        Adapter.ExecuteDynamicFwCall("SetHardwareProfile", new[] {profile});
      }

      public Boolean DetermineProfileCompatibility_RequiresFsl14(IFwSiclAdapter siclAdapter, out string errorMessage)
      {
        errorMessage = string.Empty;
        Boolean retVal;
        try
        {
          var fwSicl = ClassConverters.ToFwType(siclAdapter);
          // Expects two return values: element 0 holds the compatibility flag and element 1 the
          // error text.
          object[] returnObjects = Adapter.ExecuteDynamicFwCall("DetermineProfileCompatibility", new object[] {fwSicl});
          retVal = Boolean.Parse(returnObjects[0].ToString());
          errorMessage = returnObjects[1].ToString();
        }
        catch (NotImplementedException)
        {
          // On fallback, errorMessage stays empty because it was set before the try.
          retVal = false;
        }

        return retVal;
      }
    }
  }
}
