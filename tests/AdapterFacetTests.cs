using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Agilent.Infiniium.AppFW.Remote;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1;
using Agilent.N5467A.FwAdapter1.Classes;
using Agilent.N5467A.FwAdapter1.Steps;
using AgilentATE.Framework;
using AgtAppUtilClass;
using AgtAppUtilClass.Utilities;
using TestStepLib;
using TestStepLib.Steps;
using Xunit;

namespace Agilent.N5467A.Tests
{
    public class AdapterFacetTests
    {
        private const string RemoteAddress = "TCPIP0::192.0.2.7::inst0::INSTR";

        [Fact]
        public void SettingsHoldNamedTextAndTheFrameworksDataFolders()
        {
            using (var addIn = new AddInHarness())
            {
                TestStepLib.Settings.GetInstance().ApplicationDataDir = "/data";
                TestStepLib.Settings.GetInstance().ApplicationDataAppDir = "/app";
                TestStepLib.Settings.GetInstance().ProgramFilesAppDir = "/program";
                var settings = Api.Singletons.Settings;
                Assert.Equal(new[] { "/data", addIn.Folder, "/app", "/program" },
                    new[] { settings.ApplicationDataDir, settings.ApplicationDataUdaDir, settings.ApplicationDataAppDir, settings.ProgramFilesAppDir });

                Assert.True(settings.SetSetting("Probe", "N2750A"));
                Assert.Equal("N2750A", settings.GetSetting("Probe"));
                settings.RemoveInternalStringVar("Probe");
                Assert.False(settings.HasInternalStringVar("Probe"));
            }
        }

        [Fact]
        public void TheEvaluatorComputesWithItsVariablesAndSubstitutesVariableClauses()
        {
            using (new AddInHarness())
            {
                var evaluator = Api.Singletons.Evaluator;
                evaluator.SetVar("gain", 2.5);
                evaluator.SetVar("offset", "gain * 2");
                Assert.Equal(5.0, evaluator.GetVar("offset"));
                Assert.Equal(-7.5, evaluator.Evaluate("-(gain + offset)"));

                Api.Singletons.Config.SetVariable("Lane", "3");
                Api.Singletons.Settings.SetSetting("Unit", "mV");
                Assert.Equal("3: 2.5 mV %EV:none%", evaluator.SubstituteVars("%CFG:Lane%: %EV:gain% %STG:Unit% %EV:none%"));

                evaluator.RemoveVar("offset");
                Assert.False(evaluator.IsVarDefined("offset"));
            }
        }

        [Fact]
        public void TheRunManagerSleepsSetsProgressAndStopsSleepingWhenTheUserStops()
        {
            using (new AddInHarness())
            {
                var run = Api.Singletons.RunManager;
                run.TestStepProgress = 40;
                Assert.Equal(40, FW.Run.TestStepProgress);
                var watch = Stopwatch.StartNew();
                run.Sleep(100);
                Assert.True(watch.ElapsedMilliseconds >= 90);
                FW.Run.UserStopped = true;
                try
                {
                    Assert.True(run.UserStopped);
                    watch.Restart();
                    run.Sleep(10000);
                    Assert.True(watch.ElapsedMilliseconds < 5000);
                }
                finally
                {
                    FW.Run.UserStopped = false;
                }
            }
        }

        [Fact]
        public void AppInfoCarriesVersionsAndTheScopeCompatibilityOfAppAndAddInApart()
        {
            using (new AddInHarness())
            {
                var info = Api.Singletons.AppInfo;
                info.ApplicationVersion = new Version(3, 1);
                Assert.Equal(new Version(3, 1), FW.AppInfo.ApplicationVersion);
                info.ClearScopeCompatibilityInfo_RequiresFsl14();
                info.ClearScopeCompatibilityInfoAddIn_RequiresFsl14();
                info.AddScopeCompatibilityInfo_RequiresFsl14(2, new Version(5, 0));
                info.AddScopeCompatibilityInfoAddIn_RequiresFsl14(3, new Version(6, 1));
                Assert.Equal(new Version(5, 0), FW.AppInfo.ScopeCompatibility.Single(p => p.Key == 2).Value);
                Assert.Equal(new Version(6, 1), FW.AppInfo.ScopeCompatibilityAddIn.Single(p => p.Key == 3).Value);

                info.ClearScopeCompatibilityInfoAddIn_RequiresFsl14();
                Assert.Empty(FW.AppInfo.ScopeCompatibilityAddIn);
                Assert.Single(FW.AppInfo.ScopeCompatibility);
            }
        }

        [Fact]
        public void EachHardwareProfileMemberAnswersThroughTheDynamicServicesOrFallsBackWithoutThem()
        {
            using (new AddInHarness())
            {
                var profile = Api.Singletons.HardwareProfile;
                var scope = Api.Singletons.IoManager.Scope.RealSicl;
                var device = ((Sicl)scope.FwObject).Device;
                var browse = new Adapter().FactoryMethods.MakeAskForDataArgsAdapter();
                var local = BasicUtils.IsAgilentScope();
                scope.Output("*IDN Keysight,DSOV254A,MY1234,06.40");
                string message = null;
                Func<object[]> answers = () =>
                {
                    browse.BrowseEnabled = true;
                    return new object[]
                    {
                        profile.PrimaryInstrumentNickname, profile.FullErrorQuery, profile.UseStandardErrorQuery, profile.GetHostAppMaxSupportedFsl(),
                        browse.BrowseEnabled, profile.IsScopeApplicationRunningLocally(), profile.IsLocalHostAScope(), profile.IsLocalHostADcaScope(),
                        profile.IsLocalHostAnInfiniiumRealTimeScope(), profile.MakeFileTransferScpiCommand_RequiresFsl14(scope),
                        profile.MakeFileTransferScpiQuery_RequiresFsl16(scope), profile.MakeFileTransferDestinationPath_RequiresFsl14(scope).EndsWith("transfer-scope"),
                        profile.IsSiclAddressLocal(RemoteAddress), profile.GetVersionInfoOfScope_RequiresFsl15(scope.SiclAddress).VersionInfo,
                        profile.GetVersionInfoOfScope_RequiresFsl15(RemoteAddress).VersionInfo, profile.GetMinimumScopeVersionInfoForFeature_RequiresFsl15("PAM4").VersionInfo,
                        profile.DetermineProfileCompatibility_RequiresFsl14(scope, out message), message
                    };
                };

                device.FullErrorQuery = ":SYST:ERR:NEXT?";
                try
                {
                    Assert.Equal(new object[] { "scope", ":SYST:ERR:NEXT?", false, new Version(1, 17), true, true, local, false, local, ":FILE:WRITE", ":FILE:READ?", true,
                        false, "Keysight,DSOV254A,MY1234,06.40", "", "", false, "" }, answers());
                    FW.DynamicServicesMissing = true;
                    Assert.Equal(new object[] { "Infiniium", ":SYSTEM:ERROR?", true, new Version(1, 0), false, local, local, false, local, "", "", false,
                        true, "", "", "", false, "" }, answers());
                    Assert.Throws<NotImplementedException>(() => profile.SetHardwareProfile("DCA"));
                }
                finally
                {
                    FW.DynamicServicesMissing = false;
                    device.FullErrorQuery = ":SYSTEM:ERROR?";
                }

                FW.Actions.Clear();
                profile.SetHardwareProfile("DCA");
                Assert.Equal(new[] { "SetHardwareProfile DCA" }, FW.Actions);
            }
        }

        [Theory]
        [InlineData(EMsgType.Info, "Info", MessageBoxIcon.Information)]
        [InlineData(EMsgType.Warning, "Warning", MessageBoxIcon.Warning)]
        [InlineData(EMsgType.Error, "Error", MessageBoxIcon.Error)]
        [InlineData(EMsgType.KeyLog, "KeyLog", MessageBoxIcon.None)]
        [InlineData(EMsgType.Prompt, "Prompt", MessageBoxIcon.Question)]
        public void EachMessageTypeKeepsItsTextIconAndTellLine(EMsgType type, string text, MessageBoxIcon icon)
        {
            using (var addIn = new AddInHarness())
            {
                Assert.Equal(text, Api.StaticMethods.MessageTypeToString(type));
                Assert.Equal(icon, Api.StaticMethods.MessageTypeToIcon(type));
                Api.StaticMethods.Tell("lane 3 done", type);
                Assert.Equal("[" + text + "] lane 3 done", addIn.Output.Trim());
            }
        }

        [Theory]
        [InlineData(LimitsType.None, "none")]
        [InlineData(LimitsType.Equal, "= 1")]
        [InlineData(LimitsType.GreaterThan, "> 1")]
        [InlineData(LimitsType.GreaterThanOrEqual, ">= 1")]
        [InlineData(LimitsType.LessThan, "< 9")]
        [InlineData(LimitsType.LessThanOrEqual, "<= 9")]
        [InlineData(LimitsType.Range, "1 to 9")]
        public void EachLimitsTypeHasItsSummary(LimitsType type, string summary)
        {
            using (new AddInHarness())
            {
                Assert.Equal(summary, Api.StaticMethods.MakeLimitSummary(type, "1", "9"));
            }
        }

        [Fact]
        public void TheTextFileAndNumberUtilitiesWork()
        {
            using (var addIn = new AddInHarness())
            {
                var methods = Api.StaticMethods;
                Assert.Equal("Lane3", methods.TrimStart("CFG_Lane3", "CFG_"));
                Assert.Equal("CFG_Lane", methods.TrimEnd("CFG_Lane3", "3"));
                Assert.Equal(new[] { "Yes", "No", "Cancel" }, methods.ParseMessageBoxButtonNames("YesNoCancel"));
                Assert.Equal("1.23E+03", methods.FormatSci(1234.5, 3));
                Assert.Equal(1200, methods.RoundToDouble(1234.5678, -2));
                var path = Path.Combine(addIn.Folder, "lines.txt");
                File.WriteAllLines(path, new[] { "first", "", "third" });
                Assert.Equal(new[] { "first", "", "third" }, methods.ReadFileIntoList(path));

                methods.WriteToLog("saved");
                Assert.Contains("[Log] saved", addIn.Output);
            }
        }

        [Fact]
        public void AskingTakesTheUsersAnswerTheDefaultButtonOrTheSuppressionResponse()
        {
            using (var addIn = new AddInHarness())
            {
                var methods = Api.StaticMethods;
                var data = new AskForDataArgsWrapper { Message = "Lanes?", Caption = "Setup", InitialData = "5" };
                addIn.Answer("maybe\nno\n\n\n7\nabc\n2.5\nCancel\n");

                Assert.Equal(DialogResult.No, methods.Ask("Keep?", "Setup", MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1));
                var question = new MessageEventArgsWrapper { Buttons = MessageBoxButtons.OKCancel, DefaultButton = MessageBoxDefaultButton.Button2 };
                Assert.Equal(DialogResult.Cancel, methods.Ask(question));
                Assert.Equal("5", methods.AskForData(data));
                Assert.Equal("7", methods.AskForData(data));
                Assert.Equal(2.5, methods.AskForDouble(data));
                Assert.Throws<UserCancelledTestException>(() => methods.AskForLong(data));
                Assert.Contains("[AskForData] Setup: Lanes?", addIn.Output);

                question.SuppressionResponse = DialogResult.Retry;
                UserMsg.RemoteSuppressAllMessages = true;
                try
                {
                    Assert.Equal(DialogResult.Retry, methods.Ask(question));
                }
                finally
                {
                    UserMsg.RemoteSuppressAllMessages = false;
                }
            }
        }

        [Fact]
        public void AnExpressionParsesIntoTheNodeAdapterTree()
        {
            using (new AddInHarness())
            {
                var root = Api.StaticMethods.Parse("max(a, -2) + [1, 2] * 3 / x - 4", false);
                Assert.Equal("max(a,-2)+[1,2]*3/x-4", Assert.IsType<AddSubNodeAdapter>(root).ToString());
                Assert.IsType<LiteralNodeAdapter>(root[1]);

                var function = Assert.IsAssignableFrom<IFwFxNode>(root[0][0]);
                Assert.Equal(FxType.Function, function.Fx);
                Assert.Equal("max", function.Name);
                Assert.Equal("a", Assert.IsAssignableFrom<IFwSymbolNode>(function[0]).Symbol);
                Assert.IsType<LiteralNodeAdapter>(Assert.IsType<NegateNodeAdapter>(function[1])[0]);

                var quotient = Assert.IsType<MulDivNodeAdapter>(root[0][1]);
                Assert.Equal(2, Assert.IsType<ArrayNodeAdapter>(Assert.IsType<MulDivNodeAdapter>(quotient[0])[0]).ChildCount);
                Assert.Equal("x", Assert.IsAssignableFrom<IFwSymbolNode>(quotient[1]).Symbol);

                Assert.Equal("um:Mean", Assert.IsAssignableFrom<IFwFxNode>(Api.StaticMethods.Parse("um:Mean([1, 2])", true)).Name);
            }
        }

        [Fact]
        public void FormatCsvEncryptsWithTheCustomerTextInThePrefixAndDecryptsBack()
        {
            var header = Enumerable.Range(0, 48).Select(i => (byte)(i * 5 + 1)).ToArray();
            using (new AddInHarness())
            {
                var methods = Api.StaticMethods;
                var encrypted = methods.FormatCsv(new object[] { true, "", header, "", "Lane 3: 1.25 mV", "ACME" });

                Assert.Equal(78 + 16 * 4 + 78, encrypted.Length);
                Assert.Equal("ACME", new string(new[] { encrypted[10], encrypted[20], encrypted[30], encrypted[40] }));
                Assert.Equal("Lane 3: 1.25 mV", methods.FormatCsv(new object[] { false, "", header, "", encrypted }));

                Assert.NotEmpty(methods.FormatCsv(new object[] { true, "", header, "", "text", "SEVEN77" }));
                var tooLong = Assert.Throws<ArgumentException>(() => methods.FormatCsv(new object[] { true, "", header, "", "text", "EIGHT888" }));
                Assert.Equal("Encoding error.", tooLong.Message);
            }
        }

        [Theory]
        [InlineData("True,x,System.Byte[],,text,c", true, "x", 48, "", "text", 6)]
        [InlineData("True,,System.Byte[],,text", true, "", 48, "", "text", 5)]
        [InlineData("False,,System.Byte[],,text,c", false, "", 48, "", "text", 6)]
        [InlineData("True,,System.Byte[],,text,c", true, "", 47, "", "text", 6)]
        [InlineData("True,,System.Byte[],y,text,c", true, "", 48, "y", "text", 6)]
        [InlineData("True,,System.Byte[],,,c", true, "", 48, "", "", 6)]
        [InlineData("True,,System.Byte[],,", true, "", 48, "", "", 5)]
        [InlineData("Lane,,System.Byte[],,text,c", "Lane", "", 48, "", "text", 6)]
        public void FormatCsvOfAnyOtherShapeIsAPlainCommaJoin(string joined, object flag, string second, int headerLength, string fourth, string text, int count)
        {
            var parms = new object[] { flag, second, new byte[headerLength], fourth, text, "c" }.Take(count).ToArray();
            using (new AddInHarness())
            {
                Assert.Equal(joined, Api.StaticMethods.FormatCsv(parms));
            }
        }

        [Fact]
        public void AFactoryMadeSiclAdapterTalksToTheInstrumentAtItsAddress()
        {
            using (new AddInHarness())
            {
                var factory = new Adapter().FactoryMethods;
                var scope = Api.Singletons.IoManager.Scope.RealSicl;
                var device = factory.MakeSiclDeviceAdapter();
                device.Address = scope.SiclAddress;

                var io = factory.MakeSiclAdapter(device);
                Assert.True(io.Connect());
                io.Output(":CHANnel1:SCALe 0.05");
                Assert.Equal("0.05", scope.Query(":CHANnel1:SCALe?"));
                Assert.Contains("-113", Assert.Throws<Sicl.SiclIOException>(() => io.CheckOutput(":BOGus?")).Message);

                io.Disconnect();
                Assert.Throws<Sicl.SiclIOException>(() => io.Query("*OPC?"));
                Assert.False(factory.MakeSiclAdapter(factory.MakeSiclDeviceAdapter()).Connect());
            }
        }

        [Fact]
        public void AFactoryMadeComboHoldsItsChoicesInTheFrameworksCombo()
        {
            var factory = new Adapter().FactoryMethods;
            var choice = factory.MakeChoiceAdapter();
            choice.Name = "Lane 2";
            choice.Value = "2";
            var combo = factory.MakeOneOfNComboAdapter();
            combo.Choices = new[] { factory.MakeChoiceAdapter(), choice };

            var framework = Assert.IsType<OneOfNCombo>(combo.FwObject);
            Assert.Equal(new[] { null, "2" }, framework.Choices.Select(c => c.Value));
            combo.Choices[1].Name = "Lane two";
            Assert.Equal("Lane two", framework.Choices[1].Name);
        }

        [Fact]
        public void TheFactoryMadeDialogsShowWhatTheyAreGivenAndAnswer()
        {
            using (new AddInHarness())
            {
                var factory = new Adapter().FactoryMethods;
                var args = factory.MakeMessageEventArgsAdapter();
                args.Caption = "Connect lane 3";
                args.Buttons = MessageBoxButtons.YesNoCancel;
                args.DefaultButton = MessageBoxDefaultButton.Button2;
                string caption = null;
                using (var dialog = factory.MakeUserMsgDlgAdapter())
                {
                    dialog.Args = args;
                    Assert.Equal(DialogResult.No, mShowAndAccept<UserMsgDlg>(() => dialog.ShowDialog(null), form => caption = form.Text));
                }

                Assert.Equal("Connect lane 3", caption);
                using (var input = factory.MakeDataInputDlgAdapter())
                {
                    input.Data = "4";
                    Assert.Equal(DialogResult.OK, mShowAndAccept<DataInputDlg>(() => input.ShowDialog(null), form => form.Controls.OfType<TextBox>().Single().Text += "8"));
                    Assert.Equal("48", input.Data);
                }
            }
        }

        [Fact]
        public void EachStepFactoryMakesTheFrameworkStepOfItsNameInTheUdaStepNamespace()
        {
            using (new AddInHarness())
            {
                var adapter = new Adapter();
                foreach (var make in typeof(IFwFactoryMethods).GetMethods().Where(m => m.Name.EndsWith("Step")))
                {
                    var step = Assert.IsAssignableFrom<TestStep>(make.Invoke(adapter.FactoryMethods, null));
                    Assert.Equal(Api.UdaStepNamespace + "." + make.ReturnType.Name.Substring(1), step.GetType().FullName);
                }

                Assert.Equal(UdaConsoleApplicationStep.TimeoutGranularity, adapter.Constants.UdaConsoleApplicationStepTimeoutGranularity);
            }
        }

        private static DialogResult mShowAndAccept<T>(Func<DialogResult> show, Action<T> whileShown) where T : Form
        {
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (form != null)
                    {
                        timer.Stop();
                        whileShown(form);
                        form.AcceptButton.PerformClick();
                    }
                };
                timer.Start();
                return show();
            }
        }
    }
}
