/*
 * Runs the add-in's instrument steps against framework connections and checks commands, queries,
 * stored variables, timeouts and files. Steps are either written as run-file XML by Step, loaded
 * by Start and run through RunGroup as the framework raises them, or built directly and executed
 * on a connection from Connection or a remote scope from mRemoteScope. Start must come before
 * RunGroup, since the run file is read when the app starts. It also sets the Folder config
 * variable so that %CFG:Folder% paths resolve to the harness folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Agilent.Infiniium.AppFW.Remote.Exceptions;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1;
using Agilent.N5467A.FwAdapter1.Steps;
using AgilentATE.Framework;
using AgtAppUtilClass;
using AgtAppUtilClass.Utilities;
using TestStepLib.Test;
using Xunit;

namespace Agilent.N5467A.Tests
{
    public class InstrumentStepTests
    {
        /// <summary>
        /// The error the scope is expected to report for an unknown command such as :BOGus?.
        /// </summary>
        private const string UndefinedHeader = "-113,\"Undefined header\"";

        /// <summary>A step's XML: its type, then its properties in order (name, value, ...).</summary>
        internal static string Step(string type, params string[] properties)
        {
            var xml = new StringBuilder("<Step xsi:type=\"" + type + "\">");
            // Properties come as name and value pairs, so the loop steps by two and needs an even
            // count.
            for (var i = 0; i < properties.Length; i += 2)
            {
                xml.Append("<" + properties[i] + ">" + properties[i + 1] + "</" + properties[i] + ">");
            }
            return xml.Append("</Step>").ToString();
        }

        /// <summary>The add-in started with the steps in the run file's "User Defined" starting event.</summary>
        internal static AddInHarness Start(params string[] steps)
        {
            // The User Defined starting event holds all the steps in order; the ended event has an
            // empty container.
            var addIn = new AddInHarness("Fsl14",
                "<OnTestGroupStarting Name=\"User Defined\">" + AddInHarness.Container(string.Concat(steps)) + "</OnTestGroupStarting>" +
                "<OnUserDefinedTestGroupEnded>" + AddInHarness.Container(string.Empty) + "</OnUserDefinedTestGroupEnded>");
            addIn.Events.OnAppStarted();
            // Set after OnAppStarted and before any group runs, so steps' %CFG:Folder% paths name
            // this harness's folder.
            Api.Singletons.Config.SetVariable("Folder", addIn.Folder);
            return addIn;
        }

        /// <summary>A run of the "User Defined" group, as the framework raises it.</summary>
        internal static void RunGroup(AddInHarness addIn)
        {
            // The ended event is raised even when a step throws, so group state is reset for a
            // later run in the same test.
            try
            {
                addIn.Events.OnStartingTestGroup("User Defined", 1);
            }
            finally
            {
                addIn.Events.OnUserDefinedTestGroupEnded();
            }
        }

        /// <summary>A run of the "User Defined" group on a host whose numbers take a decimal comma.</summary>
        internal static void RunGroupWithDecimalComma(AddInHarness addIn)
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes 0.45 as 0,45. A run under it checks that steps parse instrument answers
            // whatever the current culture; the culture is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                RunGroup(addIn);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        internal static IFwSiclAdapter Connection(string name)
        {
            return Api.Singletons.IoManager.GetConnection(name).RealSicl;
        }

        // A scope the app reaches over the network, as the UDA designer connects to it.
        private static IFwSiclAdapter mRemoteScope()
        {
            // Builds a device and a SICL adapter from the factory, not from a framework
            // connection, so the profile treats this scope as remote.
            var factory = new Adapter().FactoryMethods;
            var device = factory.MakeSiclDeviceAdapter();
            device.DeviceName = "scope";
            device.Address = "TCPIP0::lab-scope-7::inst0::INSTR";
            var io = factory.MakeSiclAdapter(device);
            io.Connect();
            return io;
        }

        /// <summary>
        /// A verify step on channel 3's amplitude that passes only above 0. It retries every 50 ms
        /// and, when useTimeout is true, gives up after 300 ms.
        /// </summary>
        private static UdaVerifyConditionStep mVerify(string action, bool useTimeout)
        {
            return new UdaVerifyConditionStep
            {
                Query = ":MEASure:VAMPlitude? CHANnel3", LimitsType = "GreaterThan", LimitsMin = "0", PrecisionLevel = "0",
                ViolationMessage = "Check channel 3.", ViolationAction = action, AutoRetryIntervalInMilliSeconds = "50",
                AutoRetryUseTimeout = useTimeout.ToString(), AutoRetryTimeoutInMilliSeconds = "300",
            };
        }

        [Fact]
        public void CommandStepSendsItsCommandWaitsForCompletionAndRestoresTheTimeout()
        {
            using (var addIn = Start(Step("UdaCommandStep", "Instrument", "scope", "Command", ":TIMebase:SCALe 2E-6",
                                          "WaitForOperationComplete", "True", "TimeoutInMilliseconds", "2500")))
            {
                // The step's 2500 ms timeout holds only while it runs; the scope's timeout read
                // here must return afterwards.
                var timeout = FW.IO.Scope.Timeout;
                RunGroup(addIn);

                Assert.Contains("[Command] scope: :TIMebase:SCALe 2E-6", addIn.Output);
                Assert.Equal("2E-6", FW.IO.Scope.Query(":TIMebase:SCALe?"));
                Assert.Equal(timeout, FW.IO.Scope.Timeout);
            }
        }

        [Fact]
        public void ScpiErrorStepStoresTheErrorAnIgnoringCommandCached()
        {
            using (var addIn = Start(
                Step("UdaCommandStep", "Instrument", "scope", "Command", ":BOGus?", "IgnoreLeaveError", "True"),
                Step("UdaCommandStep", "Instrument", "scope", "Command", ":CHANnel1:SCALe 0.5"),
                Step("UdaGetScpiErrorStep", "Instrument", "scope", "VariableName", "LastError")))
            {
                // Clears errors left by earlier tests, so the stored error comes from :BOGus?.
                FW.IO.Scope.ClearCachedErrors();
                RunGroup(addIn);

                // IgnoreLeaveError keeps the first command from failing and leaves its error
                // cached. The next command does not clear it, so the error step stores it in
                // LastError.
                Assert.Equal(UndefinedHeader, Api.Singletons.Settings.GetSetting("LastError"));
            }
        }

        [Fact]
        public void AnInstrumentErrorFailsACommandAndTheCommandsTimeoutIsRestored()
        {
            using (new AddInHarness())
            {
                var scope = Connection("scope");
                var timeout = scope.Timeout;
                FW.IO.Scope.ClearCachedErrors();
                var command = new UdaCommandStep { Command = ":BOGus?", TimeoutInMilliseconds = "1500" };
                // Without IgnoreLeaveError the same command throws, and the timeout is restored
                // even on failure.
                Assert.Throws<Sicl.SiclIOException>(() => command.Execute(scope));
                Assert.Equal(timeout, scope.Timeout);
            }
        }

        [Fact]
        public void CommandFileStepSendsEachLineOfItsFileInTheCommandFolderBesideTheAdapter()
        {
            // The step finds its file in a command folder beside the adapter's assembly; the test
            // creates that folder and deletes it in finally.
            var folder = Path.Combine(Path.GetDirectoryName(typeof(UdaCommandFileStep).Assembly.Location), "command");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "n5467a-test-setup.txt");
            // The blank line is skipped, so the step reports 2 commands.
            File.WriteAllText(file, ":CHANnel2:SCALe 0.2\n\n:CHANnel2:OFFSet -0.1\n");
            try
            {
                using (var addIn = Start(Step("UdaCommandFileStep", "Instrument", "scope", "FileName", "n5467a-test-setup.txt")))
                {
                    RunGroup(addIn);

                    Assert.Contains("[CommandFile] scope: 2 command(s) from " + file, addIn.Output);
                    // One compound query reads both values, and the answers are joined by a
                    // semicolon.
                    Assert.Equal("0.2;-0.1", FW.IO.Scope.Query(":CHANnel2:SCALe?;:CHANnel2:OFFSet?"));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void QueryStepStoresTheAnswerInItsVariable()
        {
            using (var addIn = Start(Step("UdaQueryStep", "Instrument", "scope", "Query", ":CHANnel4:OFFSet?",
                                          "TimeoutInMilliseconds", "2000", "ReservedVariableName", "Offset")))
            {
                // Sets the scope's answer to the step's query.
                FW.IO.Scope.Output(":CHANnel4:OFFSet -0.25");
                RunGroup(addIn);

                Assert.Equal("-0.25", Api.Singletons.Settings.GetSetting("Offset"));
            }
        }

        [Fact]
        public void AnUnansweredQueryFailsWithinItsTimeoutRestoresItAndLeavesTheInstrumentError()
        {
            using (new AddInHarness())
            {
                var scope = Connection("scope");
                var timeout = scope.Timeout;
                FW.IO.Scope.ClearCachedErrors();

                // An unanswered query fails with a message naming its 1500 ms timeout, which is
                // then restored.
                var e = Assert.Throws<Sicl.SiclIOException>(() => new UdaQueryStep { Query = ":NOTHing?", TimeoutInMilliseconds = 1500 }.Execute(scope));
                Assert.Contains("within 1500 ms", e.Message);
                Assert.Equal(timeout, scope.Timeout);
            }
        }

        [Fact]
        public void VerifyConditionStepChecksTheParsedValueAgainstItsLimits()
        {
            using (var addIn = Start(Step("UdaVerifyConditionStep", "Target", "scope", "Query", ":MEASure:RESults?", "ParseCharacters", ",",
                                          "IndexToUseOneBased", "2", "LimitsType", "Range", "LimitsMin", "0.3", "LimitsMax", "0.6",
                                          "PrecisionLevel", "0", "ViolationMessage", "Out of range", "ViolationAction", "Fail")))
            {
                // Split on commas, the one-based index 2 picks 0.45, inside 0.3 to 0.6, so both
                // runs pass.
                FW.IO.Scope.Output(":MEASure:RESults 0.1,0.45");
                RunGroup(addIn);
                RunGroupWithDecimalComma(addIn);

                // The second value is now 0.7, above 0.6, so Fail throws with the message, the
                // value and the limits.
                FW.IO.Scope.Output(":MEASure:RESults 0.45,0.7,0.1");
                var e = Assert.Throws<InvalidConfigurationException>(() => RunGroup(addIn));
                Assert.Equal("Out of range\n\nValue: 0.7\nLimits: 0.3 to 0.6", e.Message);
            }
        }

        /// <summary>
        /// Abort throws AbortRunException. Fail throws although 9.91E37 is above 0, because the
        /// test treats that value as the instrument's NaN. Retry with a timeout fails after 300 ms.
        /// Answering Retry then Ignore gives two prompts and no exception; Abort or Cancel at a
        /// prompt cancels the test.
        /// </summary>
        [Theory]
        [InlineData("Abort", false, "-0.2", "", 0, typeof(AbortRunException))]
        [InlineData("Fail", false, "9.91E37", "", 0, typeof(InvalidConfigurationException))]
        [InlineData("Retry", true, "-0.2", "", 0, typeof(InvalidConfigurationException))]
        [InlineData("PromptWithAbortRetryIgnore", false, "-0.2", "Retry\nIgnore", 2, null)]
        [InlineData("PromptWithAbortRetryIgnore", false, "-0.2", "Abort", 1, typeof(UserCancelledTestException))]
        [InlineData("PromptWithRetryCancel", false, "-0.2", "Cancel", 1, typeof(UserCancelledTestException))]
        public void EachViolationActionDoesWhatItSaysAndTheInstrumentsNaNIsAViolation(string action, bool useTimeout, string value, string answers, int prompts, Type expected)
        {
            using (var addIn = new AddInHarness())
            {
                FW.IO.Scope.Output(":MEASure:VAMPlitude CHANnel3 " + value);
                addIn.Answer(answers);

                var e = Record.Exception(() => mVerify(action, useTimeout).Execute(Connection("scope")));

                Assert.Equal(expected, e == null ? null : e.GetType());
                // Splitting on the prompt text gives one more piece than there are prompts.
                Assert.Equal(prompts, addIn.Output.Split(new[] { "[Ask] Problem Detected: Check channel 3." }, StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void RetryWithoutTimeoutQueriesAgainUntilTheValueMeetsItsLimits()
        {
            using (new AddInHarness())
            {
                // Each query of the step also marks the instrument; once its first query has seen the violation, the value is mended.
                FW.IO.Scope.Output(":MEASure:VAMPlitude CHANnel3 -0.2;:MARK 0");
                var step = mVerify("Retry", false);
                step.Query = ":MARK 1;" + step.Query;
                // Waits until the step's first query sets MARK to 1, then mends the value and
                // resets MARK to 0. The step's next query sets MARK to 1 again, which the final
                // assertion checks. As a background thread it cannot keep the process alive.
                var fixer = new Thread(() =>
                {
                    while (FW.IO.Scope.Query(":MARK?") != "1")
                    {
                        Thread.Sleep(10);
                    }
                    FW.IO.Scope.Output(":MEASure:VAMPlitude CHANnel3 0.5;:MARK 0");
                }) { IsBackground = true };
                fixer.Start();

                // Returns only once a retry reads 0.5, so finishing without an exception shows the
                // retry loop worked.
                step.Execute(Connection("scope"));
                fixer.Join();
                Assert.Equal("1", FW.IO.Scope.Query(":MARK?"));
            }
        }

        [Fact]
        public void DefaultSetupStepPresetsTheScopeOrTheGivenConnection()
        {
            using (var addIn = Start(Step("UdaDefaultSetupStep")))
            {
                FW.IO.Scope.Output(":CHANnel1:SCALe 0.5");
                FW.IO.GetConnection("dmm").Output(":VOLTage:RANGe 10");
                // With no instrument set, the run-file step presets the scope; executed directly,
                // the step presets the connection it is given.
                FW.Actions.Clear();
                RunGroup(addIn);
                new UdaDefaultSetupStep().Execute(Connection("dmm"));

                Assert.Equal(new[] { "DoScopePreset scope", "DoScopePreset dmm" }, FW.Actions);
            }
        }

        [Fact]
        public void TransferFileStepCopiesToTheLocalScopeAndLoadFileStepLoadsTheCopy()
        {
            using (var addIn = Start(
                Step("UdaTransferFileStep", "Instrument", "scope", "Direction", "Write", "SourceFullPath", "%CFG:Folder%/bench.set",
                     "DestinationFullPath", "%CFG:Folder%/on-scope.set"),
                Step("UdaLoadFileStep", "FileType", "Setup", "ScpiPrefix", ":DISK:LOAD", "SourceFullPath", "%CFG:Folder%/on-scope.set")))
            {
                // The source must exist before the run. The transfer copies it, and the load step
                // sends :DISK:LOAD with the copy's quoted full path.
                File.WriteAllText(Path.Combine(addIn.Folder, "bench.set"), "bench setup");
                RunGroup(addIn);

                Assert.Equal("bench setup", File.ReadAllText(Path.Combine(addIn.Folder, "on-scope.set")));
                Assert.Contains("[Command] scope: :DISK:LOAD '" + Path.Combine(addIn.Folder, "on-scope.set") + "'", addIn.Output);
            }
        }

        /// <summary>
        /// A remote scope gets the profile's transfer command whatever Scpi says; other instruments
        /// get the step's own Scpi.
        /// </summary>
        [Theory]
        [InlineData("scope", "Read", ":FILE:READ?")]
        [InlineData("scope", "Write", ":FILE:WRITE")]
        [InlineData("dmm", "Write", ":MMEMory:DATA")]
        public void TransferFileStepSendsTheProfilesCommandToARemoteScopeAndItsOwnToOtherInstruments(string instrument, string direction, string scpi)
        {
            using (var addIn = new AddInHarness())
            {
                var source = Path.Combine(addIn.Folder, "data.bin");
                // The copy subfolder does not exist beforehand, so the step must create it.
                var destination = Path.Combine(addIn.Folder, "copy", "data.bin");
                File.WriteAllText(source, "data");
                var step = new UdaTransferFileStep { Instrument = instrument, Direction = direction, Scpi = ":MMEMory:DATA", SourceFullPath = source, DestinationFullPath = destination };

                step.Execute(instrument == "scope" ? mRemoteScope() : Connection(instrument));

                Assert.Equal("data", File.ReadAllText(destination));
                Assert.Contains("[Transfer] " + instrument + ": " + scpi + " " + source + " -> " + destination, addIn.Output);
            }
        }

        [Fact]
        public void LoadFileStepLoadsItsFileFromBesideTheAdapterOrTransfersItToARemoteScopeFirst()
        {
            // The step's source is missing from the harness folder at first, so it is loaded from
            // the setups folder beside the adapter.
            var resources = Path.Combine(Path.GetDirectoryName(typeof(UdaLoadFileStep).Assembly.Location), "setups");
            var resource = Path.Combine(resources, "n5467a-test.set");
            Directory.CreateDirectory(resources);
            File.WriteAllText(resource, "resource");
            // A remote load first transfers the file to this folder, with TransferSuffix added
            // before the extension.
            var destination = Path.Combine(Path.GetTempPath(), "InfiniiumFrameworkStandIn", "transfer-scope", "transferred_A.set");
            try
            {
                using (var addIn = Start(Step("UdaLoadFileStep", "FileType", "Setup", "ScpiPrefix", ":DISK:LOAD", "SourceFullPath", "%CFG:Folder%/n5467a-test.set")))
                {
                    RunGroup(addIn);
                    Assert.Contains("[Command] scope: :DISK:LOAD '" + resource + "'", addIn.Output);

                    var source = Path.Combine(addIn.Folder, "n5467a-test.set");
                    File.WriteAllText(source, "bench");
                    // The file now exists in the harness folder and the scope is remote, so the
                    // step transfers it and loads the copy.
                    new UdaLoadFileStep { FileType = "Setup", ScpiPrefix = ":DISK:LOAD", SourceFullPath = source, TransferSuffix = "_A" }.Execute(mRemoteScope());

                    Assert.Equal("bench", File.ReadAllText(destination));
                    Assert.Contains("[Transfer] scope: :FILE:WRITE " + source + " -> " + destination, addIn.Output);
                    Assert.Contains("[Command] scope: :DISK:LOAD '" + destination + "'", addIn.Output);
                }
            }
            finally
            {
                // Both folders lie outside the harness folder, so they are removed here even when
                // an assertion fails.
                Directory.Delete(resources, true);
                Directory.Delete(Path.Combine(Path.GetTempPath(), "InfiniiumFrameworkStandIn"), true);
            }
        }
    }
}
