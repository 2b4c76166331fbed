/*
 * Exercises the adapter's facets through the Api singletons inside an AddInHarness, which points
 * the framework's data folders at a fresh temporary folder and restores the console when disposed.
 * Each test reads or sets values through Api and then checks the same state through FW, the
 * evaluator, the hardware profile, the expression parser, FormatCsv or the factory methods. FW
 * state is shared between tests, so switches flipped here are reset in finally blocks. Folders the
 * code creates outside the harness folder are deleted before the harness is disposed.
 */
using System;
using System.IO;
using System.Linq;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1;
using Agilent.N5467A.FwAdapter1.Classes;
using AgilentATE.Framework;
using AgtAppUtilClass;
using TestStepLib.Steps;
using Xunit;

namespace Agilent.N5467A.Tests
{
    public class AdapterFacetTests
    {
        /// <summary>
        /// An address the hardware profile should not treat as local while dynamic services are
        /// present; its version query then yields an empty string.
        /// </summary>
        private const string RemoteAddress = "TCPIP0::192.0.2.7::inst0::INSTR";

        [Fact]
        public void TheSingletonsReachTheFrameworksSettingsVariablesRunManagerAndAppInfo()
        {
            using (var addIn = new AddInHarness())
            {
                var evaluator = Api.Singletons.Evaluator;
                // The harness sets ApplicationDataUdaDir to its temporary folder, so equality
                // shows Settings reads the framework's own settings.
                Assert.Equal(addIn.Folder, Api.Singletons.Settings.ApplicationDataUdaDir);
                Api.Singletons.Settings.SetSetting("Unit", "mV");
                Api.Singletons.Config.SetVariable("Lane", "3");
                evaluator.SetVar("gain", 2.5);
                // offset holds an expression, not a number, and is resolved when used: -(2.5 + 2.5
                // * 2) = -7.5.
                evaluator.SetVar("offset", "gain * 2");
                Assert.Equal(-7.5, evaluator.Evaluate("-(gain + offset)"));
                // Each %PREFIX:name% token is filled from its own store: CFG from config
                // variables, EV from evaluator variables, STG from settings. An EV name with no
                // value stays as written.
                Assert.Equal("3: 2.5 mV %EV:none%", evaluator.SubstituteVars("%CFG:Lane%: %EV:gain% %STG:Unit% %EV:none%"));

                Api.Singletons.RunManager.TestStepProgress = 40;
                Api.Singletons.AppInfo.ApplicationVersion = new Version(3, 1);
                // Values set through the singletons must read back through FW.
                Assert.Equal(40, FW.Run.TestStepProgress);
                Assert.Equal(new Version(3, 1), FW.AppInfo.ApplicationVersion);
            }
        }

        [Fact]
        public void EachHardwareProfileMemberAnswersThroughTheDynamicServicesOrFallsBackWithoutThem()
        {
            using (new AddInHarness())
            {
                var profile = Api.Singletons.HardwareProfile;
                // FwObject gives the Sicl under the adapter, whose Device holds the FullErrorQuery
                // changed below.
                var scope = Api.Singletons.IoManager.Scope.RealSicl;
                var device = ((Sicl)scope.FwObject).Device;
                var browse = new Adapter().FactoryMethods.MakeAskForDataArgsAdapter();
                // Sets the scope's identification answer, which GetVersionInfoOfScope returns for
                // the scope's own address.
                scope.Output("*IDN Keysight,DSOV254A,MY1234,06.40");
                string message = null;
                // Gathers every answer into one array so the same calls can be compared with and
                // without dynamic services. BrowseEnabled is set to true on each call to see
                // whether the setting holds; it reads back true, then false.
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

                // A non-default error query, to show that FullErrorQuery is read from the device;
                // the finally block puts the default back.
                device.FullErrorQuery = ":SYST:ERR:NEXT?";
                try
                {
                    // With services: the configured nickname and query, version 1.17, a locally
                    // running scope application, the profile's file transfer commands, and the
                    // identification for the scope's address but an empty string for the remote
                    // one.
                    Assert.Equal(new object[] { "scope", ":SYST:ERR:NEXT?", false, new Version(1, 17), true, true, false, false, false, ":FILE:WRITE", ":FILE:READ?", true,
                        false, "Keysight,DSOV254A,MY1234,06.40", "", "", false, "" }, answers());
                    // Without services every member falls back: the default nickname and error
                    // query, version 1.0, empty commands and version strings, and the remote
                    // address reported as local.
                    FW.DynamicServicesMissing = true;
                    Assert.Equal(new object[] { "Infiniium", ":SYSTEM:ERROR?", true, new Version(1, 0), false, false, false, false, false, "", "", false,
                        true, "", "", "", false, "" }, answers());
                    // SetHardwareProfile has no fallback and throws while services are missing.
                    Assert.Throws<NotImplementedException>(() => profile.SetHardwareProfile("DCA"));
                }
                finally
                {
                    // Both switches are restored even when an assertion fails, so later tests see
                    // the default state.
                    FW.DynamicServicesMissing = false;
                    device.FullErrorQuery = ":SYSTEM:ERROR?";
                }

                // Actions records framework calls; clearing it first makes the single expected
                // entry exact.
                FW.Actions.Clear();
                profile.SetHardwareProfile("DCA");
                Assert.Equal(new[] { "SetHardwareProfile DCA" }, FW.Actions);
                // The transfer destination path lies under this temp folder, which the harness
                // does not delete.
                Directory.Delete(Path.Combine(Path.GetTempPath(), "InfiniiumFrameworkStandIn"), true);
            }
        }

        [Fact]
        public void AnExpressionParsesIntoTheNodeAdapterTree()
        {
            using (new AddInHarness())
            {
                // Parsed with false here; the um:Mean call below is parsed with true and keeps its
                // prefix in Name.
                var root = Api.StaticMethods.Parse("max(a, -2) + [1, 2] * 3 / x - 4", false);
                // Subtraction binds loosest and groups left to right: ((max(a,-2) + [1,2]*3/x) -
                // 4). So root[0] is the addition and root[1] is the literal 4; ToString drops the
                // spaces.
                Assert.Equal("max(a,-2)+[1,2]*3/x-4", Assert.IsType<AddSubNodeAdapter>(root).ToString());
                Assert.IsType<LiteralNodeAdapter>(root[1]);

                var function = Assert.IsAssignableFrom<IFwFxNode>(root[0][0]);
                Assert.Equal(FxType.Function, function.Fx);
                Assert.Equal("max", function.Name);
                Assert.Equal("a", Assert.IsAssignableFrom<IFwSymbolNode>(function[0]).Symbol);
                // -2 parses as a negate node over the literal 2, not as a negative literal.
                Assert.IsType<LiteralNodeAdapter>(Assert.IsType<NegateNodeAdapter>(function[1])[0]);

                // * and / group left to right, so [1,2]*3/x is (([1,2]*3)/x). quotient[0] is the
                // product, and its first child is the two-element array.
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
                // Six parameters with true first, a 48-byte header third and empty second and
                // fourth values select encryption. The text to encrypt comes fifth and the
                // customer text sixth.
                var encrypted = methods.FormatCsv(new object[] { true, "", header, "", "Lane 3: 1.25 mV", "ACME" });

                // Expects 78 + 16 * 4 + 78 = 220 characters for this text.
                Assert.Equal(78 + 16 * 4 + 78, encrypted.Length);
                // The customer text is placed one character every ten positions, at indices 10,
                // 20, 30 and 40.
                Assert.Equal("ACME", new string(new[] { encrypted[10], encrypted[20], encrypted[30], encrypted[40] }));
                // Decryption takes five parameters, false first and the encrypted string fifth,
                // and returns the original text.
                Assert.Equal("Lane 3: 1.25 mV", methods.FormatCsv(new object[] { false, "", header, "", encrypted }));

                Assert.NotEmpty(methods.FormatCsv(new object[] { true, "", header, "", "text", "SEVEN77" }));
                // Seven characters of customer text are accepted; eight raise ArgumentException
                // with exactly this message.
                var tooLong = Assert.Throws<ArgumentException>(() => methods.FormatCsv(new object[] { true, "", header, "", "text", "EIGHT888" }));
                Assert.Equal("Encoding error.", tooLong.Message);
            }
        }

        /// <summary>
        /// Each row breaks one condition of the encrypting shape: a non-empty second value, five
        /// parameters only, a 47-byte header, a non-empty fourth value, empty text, or a first
        /// value that is not a bool. FormatCsv then joins each value's ToString with commas, and
        /// the array appears as System.Byte[].
        /// </summary>
        [Theory]
        [InlineData("True,x,System.Byte[],,text,c", true, "x", 48, "", "text", 6)]
        [InlineData("True,,System.Byte[],,text", true, "", 48, "", "text", 5)]
        [InlineData("True,,System.Byte[],,text,c", true, "", 47, "", "text", 6)]
        [InlineData("True,,System.Byte[],y,text,c", true, "", 48, "y", "text", 6)]
        [InlineData("True,,System.Byte[],,,c", true, "", 48, "", "", 6)]
        [InlineData("Lane,,System.Byte[],,text,c", "Lane", "", 48, "", "text", 6)]
        public void FormatCsvOfAnyOtherShapeIsAPlainCommaJoin(string joined, object flag, string second, int headerLength, string fourth, string text, int count)
        {
            // Builds all six values, then trims to count, so a count of 5 leaves out the customer
            // text.
            var parms = new object[] { flag, second, new byte[headerLength], fourth, text, "c" }.Take(count).ToArray();
            using (new AddInHarness())
            {
                Assert.Equal(joined, Api.StaticMethods.FormatCsv(parms));
            }
        }

        [Fact]
        public void EachStepFactoryMakesTheFrameworkStepOfItsNameInTheUdaStepNamespace()
        {
            using (new AddInHarness())
            {
                var adapter = new Adapter();
                // Calls every factory method whose name ends in Step, with no arguments.
                foreach (var make in typeof(IFwFactoryMethods).GetMethods().Where(m => m.Name.EndsWith("Step")))
                {
                    var step = Assert.IsAssignableFrom<TestStep>(make.Invoke(adapter.FactoryMethods, null));
                    // The expected class drops the interface's leading I: a return type named
                    // IFooStep expects UdaStepNamespace + ".FooStep".
                    Assert.Equal(Api.UdaStepNamespace + "." + make.ReturnType.Name.Substring(1), step.GetType().FullName);
                }
            }
        }
    }
}
