/*
 * Raises the add-in's AppEvents in the order the framework uses and checks what run-file steps
 * print, which flags they set, and how project access and the math and string library executors
 * behave. Each test builds an AddInHarness with a product type, run events and versions, then
 * calls OnAppStarted before any group events, because the run file is read at that point. Output
 * is read as captured console text, where a message step prints as [Type] message.
 */
using System;
using System.IO;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.GeneratedAppCore;
using AgilentATE.Framework;
using AgtAppUtilClass;
using TestStepLib;
using Xunit;
using Utils = AgtAppUtilClass.Utils;

namespace Agilent.N5467A.Tests
{
    public class AddInStartTests
    {
        /// <summary>
        /// XML for an Info message step; when run, it prints "[Info] message" to the captured
        /// output.
        /// </summary>
        private static string mTell(string message)
        {
            return "<Step xsi:type=\"UdaUserMessageStep\"><Message>" + message + "</Message><MessageType>Info</MessageType></Step>";
        }

        [Fact]
        public void AppStartGivesTheFrameworkTheAddInAndSetsTheMessageFlag()
        {
            using (new AddInHarness(version: "2.3.0.0"))
            {
                // Name and version come from AddIn.xml, which is read when the harness asks for
                // user-defined app info.
                Assert.Equal("Test Add-In", FW.AppInfo.UdaAddInName);
                Assert.Equal(new Version(2, 3, 0, 0), FW.AppInfo.UdaAddInUserDefinedVersion);
            }
            using (var addIn = new AddInHarness())
            {
                // OnAppStartup sets the static UserMsg.UdaFlag, which stays set after the event.
                addIn.Events.OnAppStartup();
                Assert.True(UserMsg.UdaFlag);
            }
        }

        [Fact]
        public void Fsl14RunsTheStartingStepsOfEachGroupWhileTheUserDefinedGroupRunsAndItsEndStepsOnce()
        {
            // Starting steps are keyed by group name. "No Steps" has no entry, so raising it
            // prints nothing.
            var runEvents =
                "<OnTestGroupStarting Name=\"User Defined\">" + AddInHarness.Container(mTell("user defined starts")) + "</OnTestGroupStarting>" +
                "<OnTestGroupStarting Name=\"Other\">" + AddInHarness.Container(mTell("other starts")) + "</OnTestGroupStarting>" +
                "<OnUserDefinedTestGroupEnded>" + AddInHarness.Container(mTell("user defined ended")) + "</OnUserDefinedTestGroupEnded>";
            using (var addIn = new AddInHarness("Fsl14", runEvents))
            {
                addIn.Events.OnAppStarted();
                addIn.Events.OnStartingTestGroup("User Defined", 1);
                // Starting the User Defined group sets Utils.UserDefinedApp, and its ended event
                // clears it.
                Assert.True(Utils.UserDefinedApp);
                addIn.Events.OnStartingTestGroup("Other", 2);
                addIn.Events.OnStartingTestGroup("No Steps", 3);
                addIn.Events.OnUserDefinedTestGroupEnded();
                addIn.Events.OnRunEnded();
                addIn.Events.OnAppExit();

                Assert.False(Utils.UserDefinedApp);
                // Exactly three lines, in order. The end steps run once, though OnRunEnded and
                // OnAppExit follow the group's end.
                Assert.Equal(
                    "[Info] user defined starts|[Info] other starts|[Info] user defined ended",
                    string.Join("|", addIn.Output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)));
            }
            // Without a run file no steps run, yet the flag is still cleared at group end.
            using (var addIn = new AddInHarness("Fsl14"))
            {
                addIn.Events.OnAppStarted();
                addIn.Events.OnStartingTestGroup("User Defined", 1);
                addIn.Events.OnUserDefinedTestGroupEnded();

                Assert.False(Utils.UserDefinedApp);
                Assert.Equal(string.Empty, addIn.Output);
            }
        }

        [Fact]
        public void Fsl14RunEndedEndsTheUserDefinedGroupWhenItsEndWasNotRaised()
        {
            var runEvents =
                "<OnTestGroupStarting Name=\"User Defined\">" + AddInHarness.Container(string.Empty) + "</OnTestGroupStarting>" +
                "<OnUserDefinedTestGroupEnded>" + AddInHarness.Container(mTell("cleanup")) + "</OnUserDefinedTestGroupEnded>";
            using (var addIn = new AddInHarness("Fsl14", runEvents))
            {
                addIn.Events.OnAppStarted();
                addIn.Events.OnStartingTestGroup("User Defined", 1);
                // The run ends without OnUserDefinedTestGroupEnded, so OnRunEnded runs the group's
                // end steps itself.
                addIn.Events.OnRunEnded();

                Assert.Contains("[Info] cleanup", addIn.Output);
            }
        }

        [Fact]
        public void Fsl16RunsTheAppExitStepsFromTheProgramFolder()
        {
            var runEvents = "<OnAppExit>" + AddInHarness.Container(mTell("bye")) + "</OnAppExit>";
            using (var addIn = new AddInHarness("Fsl16", runEvents))
            {
                addIn.Events.OnAppStarted();
                // Under Fsl16 the app exit steps do not run at start, only on OnAppExit.
                Assert.DoesNotContain("bye", addIn.Output);

                addIn.Events.OnAppExit();
                Assert.Contains("[Info] bye", addIn.Output);
            }
        }

        [Fact]
        public void AMalformedRunFileIsToldAndFails()
        {
            using (var addIn = new AddInHarness("Fsl14", "<OnUserDefinedTestGroupEnded>" + AddInHarness.Container(string.Empty) + "</OnUserDefinedTestGroupEnded>"))
            {
                // Replaces the run file after the harness wrote it, leaving RunOptions without
                // RunEvents.
                File.WriteAllText(Path.Combine(addIn.Folder, "config", "run.xml"), "<RunOptions><Other /></RunOptions>");

                Assert.Throws<FormatException>(() => addIn.Events.OnAppStarted());
                // The error is printed before the FormatException is thrown, with its detail after
                // a newline character.
                Assert.Contains("[Error] A run option is malformed. Details:\nrun.xml missing element: RunEvents", addIn.Output);
            }
        }

        [Fact]
        public void ProjectAccessIsReadOnlyForOlderProjectsAndOtherAddIns()
        {
            using (var addIn = new AddInHarness("Fsl16", minimumVersion: "1.1.0.0"))
            {
                Assert.Equal(ProjectAccess.ReadOnly, addIn.Events.OnLoadProject(new Version(1, 0)));
                Assert.Equal(ProjectAccess.ReadWrite, addIn.Events.OnLoadProject(new Version(1, 1, 0, 0)));
                Assert.Equal(ProjectAccess.ReadWrite, addIn.Events.OnLoadAddInProject("Another", new Version(1, 0)));
            }
            using (var addIn = new AddInHarness("Fsl14", minimumVersion: "1.1.0.0"))
            {
                // Under Fsl14 the own project is not checked. Other add-ins' projects are
                // read-only. A name matching this add-in's in another letter case is checked
                // against the minimum version.
                Assert.Equal(ProjectAccess.ReadWrite, addIn.Events.OnLoadProject(new Version(1, 0)));
                Assert.Equal(ProjectAccess.ReadOnly, addIn.Events.OnLoadAddInProject("Another", new Version(9, 0)));
                Assert.Equal(ProjectAccess.ReadOnly, addIn.Events.OnLoadAddInProject("test add-in", new Version(1, 0)));
                Assert.Equal(ProjectAccess.ReadWrite, addIn.Events.OnLoadAddInProject("test add-in", new Version(1, 1, 0, 0)));
            }
        }

        [Fact]
        public void MathLibraryFunctionsAndPropertiesAreComputedInsideAnExpression()
        {
            using (new AddInHarness())
            {
                Api.Singletons.Evaluator.SetVar("volts", 0.5);

                // Execute computes the um: calls, reading volts from the evaluator, and returns an
                // expression the evaluator can finish.
                var expression = MainModel.MathLibraryExecutor.Execute("2 * um:ToDbm(volts, um:ReferenceImpedance) - um:Mean([1, volts])", Api.Singletons.Evaluator);

                // 2 * 10 * log10(5) - mean(1, 0.5) = 13.9794 - 0.75 ≈ 13.2294, compared to nine
                // decimal places.
                Assert.Equal(2 * 10 * Math.Log10(5) - 0.75, Api.Singletons.Evaluator.Evaluate(expression), 9);
                // x is not a loaded library prefix, so the expression comes back unchanged.
                Assert.Equal("volts + x:y", MainModel.MathLibraryExecutor.Execute("volts + x:y", Api.Singletons.Evaluator));
            }
        }

        [Fact]
        public void AWrongArgumentGivesAClearErrorNamingTheCall()
        {
            using (new AddInHarness())
            {
                // A malformed argument list raises ArgumentException whose message quotes the
                // whole call.
                var wrong = Assert.Throws<ArgumentException>(() => MainModel.MathLibraryExecutor.Execute("um:Mean([1, 3 *])", Api.Singletons.Evaluator));
                Assert.Contains("'um:Mean([1, 3 *])'", wrong.Message);
            }
        }

        [Fact]
        public void ATextExpressionBecomesItsText()
        {
            using (new AddInHarness())
            {
                var model = MainModel.StringLibraryExecutor;
                // Plain words pass through the string executor and RemoveOperators unchanged.
                Assert.Equal("just words", model.RemoveOperators(model.Execute("just words", Api.Singletons.Evaluator)));
            }
        }
    }
}
