/*
 * Covers the message, pause, console application and external application steps through a harness
 * that answers prompts from typed lines and records printed output. Steps run either in a started
 * group through Start and RunGroup, or alone through PerformStep or Execute, and the tests then
 * check variables, settings, files and processes. Console program tests launch copies of system
 * programs under unique names and kill them by name in finally blocks, so a failed assertion
 * leaves no process behind; static suppression flags are reset in finally for the same reason.
 * Dialogs are answered by a UI timer that is set up before the step that shows them.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1.Forms;
using Agilent.N5467A.FwAdapter1.Steps;
using AgilentATE.Framework;
using AgtAppUtilClass;
using AgtAppUtilClass.Utilities;
using TestStepLib;
using Xunit;
using static Agilent.N5467A.Tests.InstrumentStepTests;
using Timer = System.Windows.Forms.Timer;

namespace Agilent.N5467A.Tests
{
    public class MessageAndProgramStepTests
    {
        // A console program named after its file, as the console step needs: a copy of /bin/cat in the data
        // folder's ConsoleApps, answering each command with the command itself. Unique, so no other one is killed.
        private static string mNewConsoleAppName()
        {
            // Format N gives 32 hex digits without hyphens; the first 8 keep names apart across
            // repeated runs, and the name is what mKill and mEnds search by.
            return "UdaEcho" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static string mCopyConsoleApp(string dataFolder, string name)
        {
            var path = Path.Combine(dataFolder, "ConsoleApps", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // File.Copy does not overwrite, so a reused name would throw here; the returned path
            // is the one the steps are given.
            File.Copy("/bin/cat", path);
            return path;
        }

        private static void mKill(string name)
        {
            foreach (var process in Process.GetProcessesByName(name))
            {
                process.Kill();
                // Waits on each kill so that no process of the name is left when the method
                // returns.
                process.WaitForExit();
            }
        }

        // Whether no process of that name is left within a minute (a killed process ends at once).
        private static bool mEnds(string name)
        {
            var until = DateTime.Now.AddSeconds(60);
            while (Process.GetProcessesByName(name).Length > 0 && DateTime.Now < until)
            {
                Thread.Sleep(50);
            }
            // The count after the loop decides, so a process that ends just at the deadline still
            // counts as ended.
            return Process.GetProcessesByName(name).Length == 0;
        }

        private static string mWriteScript(AddInHarness addIn, string text)
        {
            var path = Path.Combine(addIn.Folder, "ExternalAppScripts", "write.sh");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The shebang line lets the file run directly as a program.
            File.WriteAllText(path, "#!/bin/sh\n" + text + "\n");
            // Waiting for chmod makes sure the execute bit is set before any step starts the
            // script.
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        // How often the text stands in what the stand-in printed so far (read under the console's lock, as the step may be printing).
        private static int mCount(AddInHarness addIn, string text)
        {
            lock (Console.Out)
            {
                // Split yields one piece more than there are matches: "a X b X" split on X gives
                // three pieces, so the count is 2.
                return addIn.Output.Split(new[] { text }, StringSplitOptions.None).Length - 1;
            }
        }

        // Once a dialog of type T is up, hands it to act (on the UI thread, from a timer).
        private static void mOnDialog<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps firing inside the modal
            // loop of the dialog the step opens.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Disposed before act runs, so act runs once even if the form stays visible
                    // for another tick.
                    timer.Dispose();
                    act(form);
                }
            };
            // Returns at once; callers set this up before the step that shows the dialog.
            timer.Start();
        }

        [Fact]
        public void MessageStepsTellAskAndAskForDataWithTheTypedAnswers()
        {
            using (var addIn = Start(
                       Step("UdaUserMessageStep", "Message", "Lane %CFG:Lane% ready", "MessageType", "Warning"),
                       Step("UdaUserMessageStep", "Message", "Go on?", "Ask", "True", "Buttons", "YesNo", "DefaultButtonName", "No", "AskVariableName", "GoOn"),
                       Step("UdaUserMessageStep", "Message", "Gain?", "AskForData", "True", "AskForDataVariableType", "Double", "AskForDataVariableName", "Gain")))
            {
                Api.Singletons.Config.SetVariable("Lane", "3");
                // One answer line per asking step, in run order; the first step only tells and
                // reads nothing.
                addIn.Answer("yes\n2.5\n");

                RunGroup(addIn);

                Assert.Contains("[Warning] Lane 3 ready", addIn.Output);
                // The typed yes is stored as the button name Yes in a text setting, while the
                // Double answer goes to the evaluator as a number.
                Assert.Equal("Yes", Api.Singletons.Settings.GetSetting("GoOn"));
                Assert.Equal(2.5, Api.Singletons.Evaluator.GetVar("Gain"));
            }
        }

        [Theory]
        [InlineData("Info")]
        [InlineData("Warning")]
        [InlineData("Error")]
        [InlineData("KeyLog")]
        [InlineData("Prompt")]
        public void TellShowsTheMessageAsItsType(string messageType)
        {
            using (var addIn = new AddInHarness())
            {
                var step = new UdaUserMessageStep { Message = "Probe channel 1", MessageType = messageType };

                // Telling returns OK and prints the type in brackets before the message.
                Assert.Equal("OK", step.Execute(null));
                Assert.Contains("[" + messageType + "] Probe channel 1", addIn.Output);
            }
        }

        [Fact]
        public void AskAnswersTheDefaultButtonByNameOrTheSuppressionResponse()
        {
            using (var addIn = new AddInHarness())
            {
                var step = new UdaUserMessageStep { Message = "Retry?", Ask = "True", Buttons = "AbortRetryIgnore", DefaultButtonName = "Ignore", AskVariableName = "Choice", AskSuppressionResponse = "Retry" };
                // An empty line takes the default button, here Ignore, named by DefaultButtonName.
                addIn.Answer("\n");

                Assert.Equal("Ignore", step.Execute(null));
                Assert.Equal("Ignore", Api.Singletons.Settings.GetSetting("Choice"));
                try
                {
                    // With simple messages suppressed, nothing is read and the step returns and
                    // stores AskSuppressionResponse; the flag is static, hence the reset in
                    // finally.
                    UserMsg.RemoteSuppressSimpleMessages = true;
                    Assert.Equal("Retry", step.Execute(null));
                    Assert.Equal("Retry", Api.Singletons.Settings.GetSetting("Choice"));
                }
                finally
                {
                    UserMsg.RemoteSuppressSimpleMessages = false;
                }
            }
        }

        [Theory]
        [InlineData("String", "Numbers", "DUT 7")]
        [InlineData("File", "Numbers", "/tmp/lane3.csv")]
        [InlineData("Double", "Integer", "42")]
        public void AskForDataStoresTheAnswerInItsVariableType(string variableType, string validation, string answer)
        {
            using (var addIn = new AddInHarness())
            {
                var step = new UdaUserMessageStep { Message = "Value?", AskForData = "True", AskForDataVariableType = variableType, DataValidation = validation, AskForDataVariableName = "Answer" };
                addIn.Answer(answer + "\n");

                step.Execute(null);

                if (variableType == "Double")
                {
                    // Parsed with the invariant culture so that 42 compares the same under any
                    // locale.
                    Assert.Equal(double.Parse(answer, CultureInfo.InvariantCulture), Api.Singletons.Evaluator.GetVar("Answer"));
                }
                else
                {
                    // String and File answers are kept unchanged as text settings.
                    Assert.Equal(answer, Api.Singletons.Settings.GetSetting("Answer"));
                }
            }
        }

        [Fact]
        public void ASuppressedAskForDataStoresTheSuppressionValueOnlyWhenEnabled()
        {
            using (new AddInHarness())
            {
                var step = new UdaUserMessageStep { AskForData = "True", AskForDataVariableType = "Double", AskForDataVariableName = "Gain", AskForDataSuppressionValue = "0.5 * 4" };
                try
                {
                    UserMsg.RemoteSuppressAllMessages = true;
                    // Gain starts at 1 to show that a disabled suppression value leaves the
                    // variable alone.
                    Api.Singletons.Evaluator.SetVar("Gain", 1);

                    step.Execute(null);
                    Assert.Equal(1, Api.Singletons.Evaluator.GetVar("Gain"));

                    step.AskForDataSuppressionValueEnabled = "True";
                    // Once enabled, the step returns the suppression text as written but stores
                    // its evaluated value: 0.5 * 4 gives 2.
                    Assert.Equal("0.5 * 4", step.Execute(null));
                    Assert.Equal(2, Api.Singletons.Evaluator.GetVar("Gain"));
                }
                finally
                {
                    UserMsg.RemoteSuppressAllMessages = false;
                }
            }
        }

        [Fact]
        public void AConfigChoiceOfTheLoadedConfigsIsAskedInTheConfigDialogAndCancelGivesTheUserCancelledError()
        {
            using (var addIn = new AddInHarness())
            {
                var configs = Path.Combine(addIn.Folder, "dyn.cfg");
                var written = Path.Combine(addIn.Folder, "written.cfg");
                // The bar-separated value lists the choices 10:1, 1:1 and 20:1; the section is the
                // tag written back later.
                File.WriteAllLines(configs, new[] { "[Bench]", "Probe=10:1|1:1|20:1" });
                new UdaLowLevelApiCommandStep { CommandLine = "LoadDynamicConfigs " + configs }.PerformStep();
                var step = new UdaUserMessageStep { Message = "Pick the probe", AskForData = "True", AskForDataVariableType = "ConfigChoice", AskForDataVariableName = "Probe" };
                string shown = null;
                UserConfigComboDialog asked = null;
                mOnDialog<UserConfigComboDialog>(dialog =>
                {
                    asked = dialog;
                    var combo = dialog.Controls.OfType<ComboBox>().Single();
                    shown = dialog.Text + "|" + dialog.Controls.OfType<Label>().Single().Text + "|" + string.Join(",", combo.Items.Cast<string>());
                    // Index 2 picks 20:1.
                    combo.SelectedIndex = 2;
                    dialog.AcceptButton.PerformClick();
                });

                step.PerformStep();
                Assert.Equal("Select Config Choice|Pick the probe|10:1,1:1,20:1", shown);
                // The dialog is disposed once the step ends.
                Assert.True(asked.IsDisposed);
                Assert.Equal("20:1", Api.Singletons.Evaluator.SubstituteVars("%CFG:Probe%"));
                new UdaLowLevelApiCommandStep { CommandLine = "WriteTaggedConfigsToFile Bench " + written }.PerformStep();
                // The written file carries only the chosen value, not the list of choices.
                Assert.Equal(new[] { "[Bench]", "Probe=20:1" }, File.ReadAllLines(written));

                mOnDialog<UserConfigComboDialog>(dialog => dialog.CancelButton.PerformClick());
                // Cancel throws UserCancelledTestException and keeps the earlier choice, 20:1.
                Assert.Throws<UserCancelledTestException>(() => step.PerformStep());
                Assert.Equal("20:1", Api.Singletons.Config.GetVariable("Probe"));

                addIn.Answer("Cancel\n");
                // For a Double answer, a typed Cancel gives an empty string rather than an
                // exception.
                Assert.Equal(string.Empty, new UdaUserMessageStep { AskForDataVariableType = "Double" }.HandleAskForData("Gain?", string.Empty, null, null));
            }
        }

        [Theory]
        [InlineData("OK")]
        [InlineData("Cancel")]
        public void PauseGoesOnAfterOkAndStopsTheTestAfterCancel(string answer)
        {
            using (var addIn = Start(Step("UdaPauseStep"), Step("UdaUserMessageStep", "Message", "resumed")))
            {
                // Cancel stops the group before the second step can print resumed.
                addIn.Answer(answer + "\n");

                if (answer == "OK")
                {
                    RunGroup(addIn);
                    Assert.Contains("[Info] resumed", addIn.Output);
                }
                else
                {
                    Assert.Throws<UserCancelledTestException>(() => RunGroup(addIn));
                    Assert.DoesNotContain("resumed", addIn.Output);
                }
            }
        }

        [Theory]
        [InlineData("Uda")]
        [InlineData("App")]
        public void ConsoleAppStepsLaunchAndCommandTheProgramAndTheExitCheckKillsItOnYes(string productType)
        {
            var name = mNewConsoleAppName();
            using (var addIn = Start(
                       Step("UdaConsoleApplicationStep", "GeneratedProductType", productType, "ApplicationRelativePath", name),
                       Step("UdaConsoleApplicationStep", "GeneratedProductType", productType, "ApplicationRelativePath", name, "Command", "MEASURE %CFG:Lane%",
                            "SuccessText", "measure 3", "TimeoutInMilliseconds", "5000")))
            {
                try
                {
                    // Both product types keep the launch log in the app data folder set here; only
                    // the program's location differs, App taking it from that folder and Uda from
                    // the harness folder.
                    var appFolder = Path.Combine(addIn.Folder, "app");
                    Settings.GetInstance().ApplicationDataAppDir = appFolder;
                    mCopyConsoleApp(productType == "App" ? appFolder : addIn.Folder, name);
                    // The second step sends MEASURE 3 while its success text is measure 3, so
                    // matching ignores case.
                    Api.Singletons.Config.SetVariable("Lane", "3");

                    RunGroup(addIn);

                    var log = Path.Combine(appFolder, UdaConsoleApplicationStep.ConsoleAppLogFileName);
                    // The log holds one line for the launched program name.
                    Assert.Equal(name + Environment.NewLine, File.ReadAllText(log));
                    // Exactly one process: the second step commanded the program the first
                    // launched instead of starting another.
                    Assert.Single(Process.GetProcessesByName(name));
                    addIn.Answer("Yes\n");

                    // On exit the program still running is listed, and the typed Yes kills it and
                    // removes the log.
                    addIn.Events.OnAppExit();

                    Assert.Contains("still running:\n\t" + name + "\n", addIn.Output);
                    Assert.True(mEnds(name));
                    Assert.False(File.Exists(log));
                }
                finally
                {
                    mKill(name);
                }
            }
        }

        [Fact]
        public void ConsoleAppDebugRunSaysRunningStatesAndFailsOnTheFailureTextOrTheTimeout()
        {
            var name = mNewConsoleAppName();
            using (var addIn = new AddInHarness())
            {
                try
                {
                    var path = mCopyConsoleApp(addIn.Folder, name);
                    // Only the launch step gets the log path; a step without Command launches the
                    // program, one with Command sends it to the running program.
                    var launch = new UdaConsoleApplicationStep { ConsoleAppLogPath = addIn.Folder };
                    var command = new UdaConsoleApplicationStep { Command = "MEASURE", SuccessText = "OK", FailureText = "Error", TimeoutInMilliseconds = "60000" };

                    // A command sent before any launch fails and gives the reason in its message.
                    var notRunning = Assert.Throws<ArgumentException>(() => command.Execute(path, null));
                    Assert.Contains("Reason: Application is not running.", notRunning.Message);
                    launch.Execute(path, null);
                    Assert.Equal("Already running.", launch.Execute(path, null));

                    command.Command = "MEASURE ok 1";
                    // When the response contains the success text, case aside, Execute returns the
                    // response.
                    Assert.Equal("MEASURE ok 1", command.Execute(path, null));
                    command.Command = "MEASURE error 2";
                    // The failure text is checked too: error in the response fails the command.
                    var failed = Assert.Throws<ArgumentException>(() => command.Execute(path, null));
                    Assert.StartsWith("ConsoleApp command failed (response contained text: 'Error').", failed.Message);
                    command.Command = "MEASURE";
                    // MEASURE contains neither OK nor Error, so the step waits the full 300 ms and
                    // times out.
                    command.TimeoutInMilliseconds = "300";
                    var timedOut = Assert.Throws<ArgumentException>(() => command.Execute(path, null));
                    Assert.StartsWith("ConsoleApp command timed out (response did not contain text: 'OK' within 300ms).", timedOut.Message);
                    // Without a success text, the response of this command, not the earlier success or failure.
                    command.SuccessText = string.Empty;
                    command.Command = "MEASURE 3";
                    Assert.Equal("MEASURE 3", command.Execute(path, null));
                }
                finally
                {
                    mKill(name);
                }
            }
        }

        [Theory]
        [InlineData("Yes")]
        [InlineData("No")]
        public void TheStartupCheckKillsAnOrphanedConsoleAppOnlyWhenTheUserSaysYes(string answer)
        {
            var name = mNewConsoleAppName();
            using (var addIn = new AddInHarness())
            {
                // Redirected input keeps the copied program waiting on an open pipe, so it runs
                // until killed; it is started directly, not by a step.
                var orphan = new Process { StartInfo = { FileName = mCopyConsoleApp(addIn.Folder, name), UseShellExecute = false, RedirectStandardInput = true } };
                try
                {
                    orphan.Start();
                    var log = Path.Combine(addIn.Folder, UdaConsoleApplicationStep.ConsoleAppLogFileName);
                    // The log also names UdaEchoGone, which has no running process, to show that
                    // only live programs are listed.
                    File.WriteAllLines(log, new[] { "UdaEchoGone", name });
                    addIn.Answer(answer + "\n");

                    addIn.Events.OnAppStartup();

                    Assert.Contains("was launched by a User Defined Application and is still running:\n\t" + name + "\n", addIn.Output);
                    // On Yes the orphan must exit within a minute; on No it must still be running.
                    Assert.Equal(answer == "Yes", answer == "Yes" ? orphan.WaitForExit(60000) : orphan.HasExited);
                    // On No the log is left naming only the live program, with UdaEchoGone
                    // dropped.
                    Assert.Equal(answer == "No", File.Exists(log) && File.ReadAllText(log) == name + Environment.NewLine);
                }
                finally
                {
                    mKill(name);
                }
            }
        }

        [Fact]
        public void ExternalAppRunsTheProgramWithTheScriptsFolderInItsArgumentsAfterDeletingTheOldOutput()
        {
            using (var addIn = Start(Step("UdaExternalApplicationStep", "ExecuteFullPath", "/bin/sh", "Args", "%SCRIPTS%/write.sh %CFG:Folder%/out.txt",
                                          "DirectoryChar", "/", "OutputFullPath", "%CFG:Folder%/out.txt", "UseTimeout", "True", "TimeoutInMilliseconds", "10000")))
            {
                // The script sleeps, then writes its own path ($0) to a .part file and renames it,
                // so the output appears complete at once; that path also shows what %SCRIPTS%
                // resolved to.
                var script = mWriteScript(addIn, "sleep 0.3; echo \"$0\" > \"$1.part\"; mv \"$1.part\" \"$1\"");
                var output = Path.Combine(addIn.Folder, "out.txt");
                // Pre-filled with old, which must not survive the run.
                File.WriteAllText(output, "old");

                RunGroup(addIn);

                Assert.Equal(script + "\n", File.ReadAllText(output));
                // A run keeps the step's arguments as written, placeholders and all.
                var step = new UdaExternalApplicationStep { ExecuteFullPath = "/bin/sh", Args = "%SCRIPTS%/write.sh " + output, DirectoryChar = "/", OutputFullPath = output };
                step.PerformStep();
                Assert.Equal("%SCRIPTS%/write.sh " + output, step.Args);
            }
        }

        [Fact]
        public void ExternalAppDebugRunRunsAScriptAndWaitsUntilItsOutputIsClosed()
        {
            using (var addIn = new AddInHarness())
            {
                // The program starts; its output stays open (held by this test) until the step has found it open once.
                mWriteScript(addIn, "touch \"$1.started\"");
                var output = Path.Combine(addIn.Folder, "out.txt");
                // Only ScriptFileName is given, so the step finds write.sh in the scripts folder
                // by name; the script just marks that it started.
                var step = new UdaExternalApplicationStep { ScriptFileName = "write.sh", Args = output, OutputFullPath = output };
                var created = "(External App Step) Output file created:";
                var done = new ManualResetEvent(false);
                var holder = new Thread(() =>
                {
                    while (!File.Exists(output + ".started"))
                    {
                        Thread.Sleep(10);
                    }
                    // Opened with no sharing, so the step sees the output exist but cannot open it
                    // for writing until this stream closes.
                    using (new FileStream(output, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    {
                        // Holds until the step has logged the created line twice, or until done is
                        // set after Execute returns, so the thread cannot hang.
                        while (mCount(addIn, created) < 2 && !done.WaitOne(10))
                        {
                        }
                    }
                });
                holder.Start();

                step.Execute();
                done.Set();
                holder.Join();

                // More than one created line shows that the step checked again after finding the
                // file locked.
                Assert.True(mCount(addIn, created) > 1);
                Assert.Contains("[Log] (External App Step) Output file writeable.", addIn.Output);
            }
        }

        [Fact]
        public void ExternalAppWaitingEndsOnTheTimeoutOrWhenTheUserStops()
        {
            var name = mNewConsoleAppName();
            using (var addIn = new AddInHarness())
            {
                // A program that writes no output: on the timeout it is ended.
                var program = Path.Combine(addIn.Folder, name);
                // A copy under the unique name so that mEnds finds only this process; the 120 s
                // sleep outlasts the 1000 ms timeout.
                File.Copy("/bin/sleep", program);
                var step = new UdaExternalApplicationStep { ExecuteFullPath = program, Args = "120", OutputFullPath = Path.Combine(addIn.Folder, "none.txt"), UseTimeout = "True", TimeoutInMilliseconds = "1000" };

                // The timeout throws ConstraintException, not ArgumentException.
                Assert.Equal("Timed out (exceeded 1000 ms)", Assert.Throws<ConstraintException>(() => step.Execute()).Message);
                Assert.True(mEnds(name));

                step.UseTimeout = "False";
                try
                {
                    // With the timeout off, this flag is what lets Execute return instead of
                    // waiting out the sleep.
                    FW.Run.UserStopped = true;
                    step.Execute();
                }
                finally
                {
                    FW.Run.UserStopped = false;
                    // Kills the sleeping copy, which the stopped step leaves running.
                    mKill(name);
                }
                Assert.Contains("[Warning] The test will be stopped, but the external application will not be notified.", addIn.Output);
            }
        }
    }
}
