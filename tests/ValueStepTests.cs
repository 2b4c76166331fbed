/*
 * Tests for the value steps: set variable, write file, report, final result, HTML table, sleep and
 * abort. Each test opens an add-in with Start, either with steps built from Step name/value pairs
 * and run through RunGroup, or bare so that a step object can be built and executed directly.
 * Scope answers, files and Config or evaluator variables are set up after Start and before the
 * run, because the steps resolve %CFG:...% and variables only when they execute. Results are
 * checked in the stored variables, the written files, the add-in's Output text or the exception
 * thrown.
 */
using System;
using System.Globalization;
using System.IO;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1.Steps;
using Agilent.N5467A.GeneratedAppCore;
using AgilentATE.Framework;
using TestStepLib.Test;
using Xunit;
using static Agilent.N5467A.Tests.InstrumentStepTests;

namespace Agilent.N5467A.Tests
{
    public class ValueStepTests
    {
        /// <summary>
        /// Reads a stored result back as text so one assertion covers every variable type. Uda
        /// values come from Config, Double values from the evaluator, formatted with the invariant
        /// culture so that 12 reads as "12", and any other type from Settings.
        /// </summary>
        private static string mStored(string variableType, string name)
        {
            if (variableType == "Uda")
            {
                return Api.Singletons.Config.GetVariable(name);
            }
            if (variableType == "Double")
            {
                return Api.Singletons.Evaluator.GetVar(name).ToString(CultureInfo.InvariantCulture);
            }
            return Api.Singletons.Settings.GetSetting(name);
        }

        [Fact]
        public void SetVariableStepStoresTheInstrumentsAnswerAsANumber()
        {
            using (var addIn = Start(Step("UdaSetVariableStep", "Target", "scope", "InteractionType", "ScpiQuery", "Interaction", ":MEASure:VPP? CHANnel1",
                                          "TimeoutInMilliseconds", "2000", "VariableType", "Double", "VariableName", "Vpp")))
            {
                // The scope answers "+3.5E-01", and the step must store it as the number 0.35
                // rather than as that text.
                FW.IO.Scope.Output(":MEASure:VPP CHANnel1 +3.5E-01");
                RunGroup(addIn);

                Assert.Equal(0.35, Api.Singletons.Evaluator.GetVar("Vpp"));
                FW.IO.Scope.Output(":MEASure:VPP CHANnel1 +1.5E-01");
                // The second run happens under a decimal-comma culture and must still read
                // "+1.5E-01" as 0.15, so the answer is not parsed with the current culture.
                RunGroupWithDecimalComma(addIn);
                Assert.Equal(0.15, Api.Singletons.Evaluator.GetVar("Vpp"));
            }
        }

        /// <summary>
        /// Each case splits the answer on its parse characters and takes item 2. For example, the
        /// SICL answer "0.1,0.45" gives "0.45", and the file text "+3;12" gives 12. Mean([1, 2]) *
        /// 2 gives 3. "Lane 3, 50 ohms" split on "," gives " 50 ohms", which is stored without its
        /// leading space.
        /// </summary>
        [Theory]
        [InlineData("ScpiQuery", ":MEASure:VPP? CHANnel1", "", "Uda", "3.5E-01")]
        [InlineData("SiclQuery", ":MEASure:RESults?", ",", "InternalString", "0.45")]
        [InlineData("FileScpiQuery", "%CFG:Folder%/answer.txt", ";", "Double", "12")]
        [InlineData("MathCommand", "um:Mean([1, 2]) * 2", "", "Double", "3")]
        [InlineData("VariableName", "%CFG:Lane%", "", "InternalString", "3")]
        [InlineData("TextCommand", "\"Lane \" + %CFG:Lane% + \", \" + um:ReferenceImpedance + \" ohms\"", ",", "InternalString", "50 ohms")]
        public void SetVariableStepStoresEachInteractionsValueInEachVariableType(string interactionType, string interaction, string parseCharacters, string variableType, string expected)
        {
            using (var addIn = Start())
            {
                // Answers for both query forms are given at once, so each case finds the one it
                // asks for.
                FW.IO.Scope.Output(":MEASure:VPP CHANnel1 +3.5E-01;:MEASure:RESults 0.1,0.45");
                // The file goes in the add-in folder that %CFG:Folder% resolves to in the
                // FileScpiQuery case.
                File.WriteAllText(Path.Combine(addIn.Folder, "answer.txt"), "+3;12");
                Api.Singletons.Config.SetVariable("Lane", "3");
                var step = new UdaSetVariableStep
                {
                    Target = "scope", TimeoutInMilliseconds = 2000, InteractionType = interactionType, Interaction = interaction,
                    ParseCharacters = parseCharacters, IndexToUseOneBased = "2", VariableType = variableType, VariableName = "Result",
                };

                step.Execute(MainModel.MathLibraryExecutor, MainModel.StringLibraryExecutor);

                Assert.Equal(expected, mStored(variableType, "Result"));
            }
        }

        [Theory]
        [InlineData("abc")]
        [InlineData("NaN")]
        public void AnInternalNumberRefusesANonNumericValue(string value)
        {
            using (Start())
            {
                var step = new UdaSetVariableStep { InteractionType = "Value", Interaction = value, VariableType = "Double", VariableName = "RESERVED_UDA_NUM_Gain" };

                var e = Assert.Throws<FormatException>(() => step.Execute());
                Assert.Equal("Cannot set internal variable 'Gain' to non-numeric value '" + value + "'", e.Message);
            }
        }

        [Fact]
        public void WriteFileStepWritesTheMeasurementDataItReads()
        {
            using (var addIn = Start(Step("UdaWriteFileStep", "Target", "scope", "InteractionType", "ScpiQuery", "Interaction", ":MEASure:DATA? VPP",
                                          "TimeoutInMilliseconds", "2000", "OutputFullPath", "%CFG:Folder%/out/vpp.txt", "WriteMode", "OverwriteFile")))
            {
                // The comma-separated data answer must come out one value per line, each ending in
                // a newline.
                FW.IO.Scope.Output(":MEASure:DATA VPP 0.5,0.25,0.125");
                RunGroup(addIn);

                // Line endings are normalised so the check does not depend on Environment.NewLine.
                Assert.Equal("0.5\n0.25\n0.125\n", File.ReadAllText(Path.Combine(addIn.Folder, "out", "vpp.txt")).Replace(Environment.NewLine, "\n"));
            }
        }

        [Theory]
        [InlineData("OverwriteFile", "second", "", "second")]
        [InlineData("AppendOnNewLine", "second", "", "first\nsecond")]
        [InlineData("AppendOnCurrentLine", "second", "", "firstsecond")]
        [InlineData("AppendOnNewLine", "a|b", "|", "first\na\nb\n")]
        public void EachWriteModeDoesWhatItsNameSaysForScalarsAndArrays(string mode, string text, string parseCharacters, string expected)
        {
            using (var addIn = Start())
            {
                var path = Path.Combine(addIn.Folder, "out.txt");
                File.WriteAllText(path, "first");
                var step = new UdaWriteFileStep
                {
                    InteractionType = "TextCommand", Interaction = "\"" + text + "\"", ParseCharacters = parseCharacters, UseAllParsedValues = "True",
                    OutputFullPath = path, WriteMode = mode,
                };

                step.Execute(MainModel.MathLibraryExecutor, MainModel.StringLibraryExecutor);

                Assert.Equal(expected, File.ReadAllText(path).Replace(Environment.NewLine, "\n"));
            }
        }

        [Theory]
        [InlineData("", "Path in WriteFileStep is null or empty")]
        [InlineData("values.txt", "Path in WriteFileStep does not contain at least one directory")]
        public void WriteFileStepRefusesAPathWithoutAFolder(string path, string message)
        {
            using (Start())
            {
                var step = new UdaWriteFileStep { InteractionType = "Value", Interaction = "1", OutputFullPath = path, WriteMode = "OverwriteFile" };

                Assert.Equal(message, Assert.Throws<ArgumentException>(() => step.Execute()).Message);
            }
        }

        [Fact]
        public void ReportAndFinalResultStepsReportTextAndValuesAndPassOrFailAgainstTheirLimits()
        {
            using (var addIn = Start(
                Step("UdaReportStep", "Label", "Impedance", "ReportText", "\"Lane \" + %CFG:Lane% + \"; \" + um:ReferenceImpedance", "ParseCharacters", ";", "IndexToUseOneBased", "2"),
                Step("UdaReportStep", "Label", "Level", "ReportValue", "um:ToDbm(1, 50)", "Precision", "2", "UnitsText", "dBm"),
                Step("UdaFinalResultStep", "Label", "Mean", "ReportValue", "um:Mean([2, 4])", "Limits", "<Type>Range</Type><Min>0</Min><Max>5</Max>"),
                Step("UdaFinalResultStep", "Label", "Gain", "ReportText", "Gain * 2", "Limits", "<Type>LessThan</Type><Max>5</Max>")))
            {
                Api.Singletons.Config.SetVariable("Lane", "3");
                Api.Singletons.Evaluator.SetVar("Gain", 4);
                RunGroup(addIn);

                Assert.Equal(
                    "[Report] Impedance: 50\n[Report] Level: 13.01 dBm\n[Result] Mean: 3 PASS (limits 0 to 5, margin 2)\n[Result] Gain: 8 FAIL (limits < 5, margin -3)\n",
                    addIn.Output.Replace(Environment.NewLine, "\n"));
            }
        }

        [Fact]
        public void AFinalResultThatDoesNotEvaluateGivesItsErrorText()
        {
            using (var addIn = Start(Step("UdaFinalResultStep", "Label", "Bad", "ReportValue", "Undefined * 2")))
            {
                // An expression that does not evaluate throws a plain Exception whose text names
                // the expression and lists possible causes.
                var e = Assert.Throws<Exception>(() => RunGroup(addIn));

                Assert.StartsWith("Error processing final result", e.Message);
                Assert.Contains(": Undefined * 2\n\nPossible causes:", e.Message);
            }
        }

        [Fact]
        public void HtmlTableStepReportsTheColumnsAndRowsOfItsFileAndNothingForAnEmptyFile()
        {
            using (var addIn = Start(Step("UdaHtmlTableStep", "SourceFullPath", "%CFG:Folder%/table.csv", "ColumnDivider", ";")))
            {
                var path = Path.Combine(addIn.Folder, "table.csv");
                File.WriteAllText(path, "Lane;Result\n1;PASS\n2;FAIL\n");
                RunGroup(addIn);

                Assert.Contains("[Table] Lane | Result\n[Table] 1 | PASS\n[Table] 2 | FAIL\n", addIn.Output.Replace(Environment.NewLine, "\n"));
                // Executed directly, the step returns a count: the header gives 2 columns, and the
                // two lines after it are the data rows.
                Assert.Equal("2 columns, 2 data rows", new UdaHtmlTableStep { SourceFullPath = path, ColumnDivider = ";" }.Execute());

                File.WriteAllText(path, string.Empty);
                // FW.Actions is cleared first, so the empty check covers only the second run over
                // the emptied file.
                FW.Actions.Clear();
                RunGroup(addIn);
                Assert.Empty(FW.Actions);
            }
        }

        [Fact]
        public void SleepStepSleepsItsEvaluatedDuration()
        {
            using (var addIn = Start(Step("UdaSleepStep", "Duration", "um:ReferenceImpedance * 2")))
            {
                RunGroup(addIn);

                // um:ReferenceImpedance * 2 evaluates to 100, with ReferenceImpedance being 50 as
                // in the report test.
                Assert.Contains("[Sleep] 100 ms", addIn.Output);
                // 2.95 * 10 comes back as "29", a whole number of milliseconds with no fractional
                // part.
                Assert.Equal("29", new UdaSleepStep { Duration = "2.95 * 10" }.Execute(MainModel.MathLibraryExecutor));
            }
        }

        [Theory]
        [InlineData("True", typeof(AbortRunException))]
        [InlineData("False", typeof(AbortTestException))]
        public void AbortStepAbortsTheRunOrTheTest(string abortRun, Type expected)
        {
            using (var addIn = Start(Step("UdaAbortStep", "AbortRun", abortRun, "Message", "Lane %CFG:Lane% failed")))
            {
                // Lane is set after Start but before the run, and the message still shows 3, so
                // %CFG:Lane% is expanded when the step runs.
                Api.Singletons.Config.SetVariable("Lane", "3");

                var e = Record.Exception(() => RunGroup(addIn));
                Assert.IsType(expected, e);
                Assert.Equal("Lane 3 failed", e.Message);
            }
        }
    }
}
