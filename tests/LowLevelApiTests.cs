/*
 * Drives the low-level command step through command lines, each a command word followed by
 * arguments, where double quotes join words into one argument. Steps come from the adapter's
 * factory and run either inside a started add-in group or alone through PerformStep. The tests
 * compare FW.Actions, settings, config variables and written files with what each command should
 * do. They also check that a bad line fails the same way in Validate, PerformStep and Execute, and
 * how a step reports and renames the names it references.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1;
using AgilentATE.Framework;
using TestStepLib.Steps;
using Xunit;
using static Agilent.N5467A.Tests.InstrumentStepTests;
using Utils = AgtAppUtilClass.Utils;

namespace Agilent.N5467A.Tests
{
    public class LowLevelApiTests
    {
        /// <summary>
        /// Builds the step through the adapter's factory; CommandLine is the only property set, so
        /// each test sees the object exactly as the adapter hands it out.
        /// </summary>
        private static IUdaLowLevelApiCommandStep mStep(string commandLine)
        {
            var step = new Adapter().FactoryMethods.MakeUdaLowLevelApiCommandStep();
            step.CommandLine = commandLine;
            return step;
        }

        /// <summary>
        /// Casts to TestStep to reach PerformStep, which the interface does not expose; the cast
        /// throws InvalidCastException if the factory's object does not derive from TestStep.
        /// </summary>
        private static void mRun(string commandLine)
        {
            ((TestStep)mStep(commandLine)).PerformStep();
        }

        /// <summary>
        /// Quoted arguments lose their quotes and keep their spaces: "10G Tests" becomes the one
        /// argument 10G Tests, while 100,101 stays one argument because it holds no space.
        /// </summary>
        [Theory]
        [InlineData("HideTestGroup \"10G Tests\"", "HideTestGroup 10G Tests")]
        [InlineData("HideTests 100,101", "HideTests 100,101")]
        [InlineData("HideConfig SignalType", "HideConfig SignalType")]
        [InlineData("ExecuteArsl \"SelectedTests 1\"", "ExecuteArsl SelectedTests 1")]
        [InlineData("HideTab \"Set Up\"", "HideTab Set Up")]
        public void EachCommandOfARunFileDoesItsFrameworkAction(string commandLine, string action)
        {
            using (var addIn = Start(Step("UdaLowLevelApiCommandStep", "CommandLine", commandLine)))
            {
                // Cleared after Start so that only the actions of the group run are compared.
                FW.Actions.Clear();
                RunGroup(addIn);

                Assert.Equal(new[] { action }, FW.Actions);
            }
        }

        [Fact]
        public void DynamicConfigsLoadFromAFileCopyIntoATextVariableAndWriteBackByTag()
        {
            using (var addIn = new AddInHarness())
            {
                var source = Path.Combine(addIn.Folder, "lanes.txt");
                var written = Path.Combine(addIn.Folder, "written.txt");
                // The section header is the tag that WriteTaggedConfigsToFile selects later; each
                // key=value line under it becomes a config variable.
                File.WriteAllLines(source, new[] { "[lanes]", "LaneCount=4", "Rate=8" });

                mRun("LoadDynamicConfigs " + source);
                mRun("CopyDynamicConfigValue Rate RateText");
                // The copy lands in a setting named RESERVED_UDA_STR_ plus the target name,
                // holding the value 8 that Rate had at copy time.
                Assert.Equal("8", Api.Singletons.Settings.GetSetting("RESERVED_UDA_STR_RateText"));
                Api.Singletons.Config.SetVariable("Rate", "16");
                // The write takes current values: Rate was set to 16 after loading, so the file
                // keeps the section and the line order but carries Rate=16.
                mRun("WriteTaggedConfigsToFile lanes " + written);
                Assert.Equal(new[] { "[lanes]", "LaneCount=4", "Rate=16" }, File.ReadAllLines(written));

                // A missing definition file fails at once with an ArgumentException instead of
                // loading nothing.
                var missing = Assert.Throws<ArgumentException>(() => mRun("LoadDynamicConfigs " + Path.Combine(addIn.Folder, "none.txt")));
                Assert.Contains("File does not exist", missing.Message);
            }
        }

        [Fact]
        public void ChangeConnectionHidesTheRunDialogWhileTheFrameworkChangesTheRenamedConnection()
        {
            using (new AddInHarness())
            {
                FW.Actions.Clear();
                var step = mStep("ChangeConnection Probe");
                // Renaming before the run shows that the executed command uses the new name, Lane
                // 2 probe, not the Probe written in the command line.
                step.ChangeConnectionReference("Probe", "Lane 2 probe");
                ((TestStep)step).PerformStep();

                Assert.Equal(new[] { "ChangeConnection Lane 2 probe (run dialog hidden)" }, FW.Actions);
                // Lets queued UI work run before the opacity is read; after the step the run
                // dialog must be fully visible again.
                Application.DoEvents();
                Assert.Equal(1d, Utils.ParentDialog.Opacity);
            }
        }

        /// <summary>
        /// One-argument commands fail on none or on more than one, as the unquoted Set Up and
        /// SelectedTests 1 each split into two; an unterminated quote and an unknown command word
        /// fail as well.
        /// </summary>
        [Theory]
        [InlineData("ChangeConnection", "ChangeConnection requires one argument: connection name.")]
        [InlineData("HideTestGroup", "HideTestGroup requires one argument: test group name.")]
        [InlineData("HideTests", "HideTests requires one argument: comma-separted")]
        [InlineData("HideConfig", "HideConfig requires one argument: config variable")]
        [InlineData("LoadDynamicConfigs", "LoadDynamicConfigs requires one argument: full path to config definition file.\r\n")]
        [InlineData("CopyDynamicConfigValue Rate", "CopyDynamicConfigValue requires two arguments: source")]
        [InlineData("WriteTaggedConfigsToFile lanes", "WriteTaggedConfigsToFile requires two arguments: tag")]
        [InlineData("ExecuteArsl SelectedTests 1", "Arsl requires one argument: arsl command.")]
        [InlineData("HideTab Set Up", "HideTab requires one argument: name of generated app tab.")]
        [InlineData("HideTab \"Set Up", "Unterminated double quote")]
        [InlineData("HideTabs Results", "Unknown or invalid command: HideTabs Results")]
        public void AnInvalidCommandSaysWhyAndNeitherRunsNorExecutes(string commandLine, string reason)
        {
            using (new AddInHarness())
            {
                FW.Actions.Clear();
                var step = mStep(commandLine);

                // Validate returns the reason as text without throwing, while PerformStep and
                // Execute both throw with it, and nothing reaches FW.Actions.
                Assert.StartsWith(reason, step.Validate());
                Assert.Contains(reason, Assert.Throws<ArgumentException>(() => ((TestStep)step).PerformStep()).Message);
                Assert.Contains(reason, Assert.Throws<ArgumentException>(() => step.Execute()).Message);
                Assert.Empty(FW.Actions);
            }
        }

        /// <summary>
        /// Runs without a harness, so Execute only validates and returns the not-live message
        /// instead of acting.
        /// </summary>
        [Theory]
        [InlineData("ChangeConnection Old", "connection", 1, "NewConnection")]
        [InlineData("HideConfig Old", "config", 1, "NewConfig")]
        [InlineData("CopyDynamicConfigValue Old Text", "config", 1, "NewConfig")]
        [InlineData("CopyDynamicConfigValue Source Old", "variable", 2, "NewVariable")]
        public void AValidCommandReportsAndRenamesOnlyTheNameItReferencesAndExecutesOnlyInALiveRun(string commandLine, string kind, int parameter, string renamed)
        {
            FW.Actions.Clear();
            var step = mStep(commandLine);
            Assert.Null(step.Validate());
            Assert.Equal("Valid command, but can only be executed inside a live application.", step.Execute());
            Assert.Empty(FW.Actions);
            Assert.Equal(kind == "connection", step.IsConnectionChangeCommand);
            Assert.Equal(kind == "config", step.ReferencesConfig("Old"));
            Assert.Equal(kind == "connection", step.ReferencesConnection("Old"));
            Assert.Equal(kind == "variable", step.ReferencesInternalVariable("Old"));

            // All three renames run on every step, but each changes only a name of its own kind:
            // in CopyDynamicConfigValue Source Old, Old is parameter 2, an internal variable, so
            // only ChangeInternalVariable turns it into NewVariable.
            step.ChangeConfigReference("Old", "NewConfig");
            step.ChangeConnectionReference("Old", "NewConnection");
            step.ChangeInternalVariable("Old", "NewVariable");

            Assert.Equal(renamed, step.GetParameter(parameter));
            // Parameter 0 is the command word; an index past the last argument gives an empty
            // string, not an exception.
            Assert.Equal(commandLine.Split(' ')[0], step.GetParameter(0));
            Assert.Equal(string.Empty, step.GetParameter(3));
        }
    }
}
