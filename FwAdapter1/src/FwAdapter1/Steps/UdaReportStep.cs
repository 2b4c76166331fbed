using System;
using System.Security.Permissions;
using System.Xml;
using System.Xml.XPath;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.GeneratedAppCore;
using TestStepLib;
using TestStepLib.Steps;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    /// <summary>
    /// Defines the Report + Meas test list step.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class UdaReportStep : ReportMeasStep, IUdaReportStep
    {
        private IMathModel mMathModel;
        private IStringModel mStringModel;

        public UdaReportStep()
        {
        }
        
        /// <summary>
        /// Initialized a UdaReportMeasStep with the specified Xml.
        /// </summary>
        /// <param name="xmlImplementation"></param>
        public UdaReportStep(IXPathNavigable xmlImplementation)
        {
            // Null XML is rejected before any property is read from it.
            if (xmlImplementation == null)
            {
                throw new ArgumentException(
                    "While restoring a UdaReportStep, encountered a null xmlImplementation.");
            }
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        public string Label { get { return base.ActualDescriptor; } set { base.ActualDescriptor = value; } }

        public string ReportText { get; set; }

        public string ParseCharacters { get; set; }

        public string IndexToUseOneBased { get; set; }

        public string ReportValue { get; set; }

        /// <summary>
        /// bool.Parse accepts only "True" or "False", in any case. Any other text throws, and so
        /// does null.
        /// </summary>
        public string FormatNumericResult { get { return this.FormatNumericUsingSciNotation.ToString(); } set { this.FormatNumericUsingSciNotation = bool.Parse(value); } }

        public string Precision { get { return base.PrecisionLevel; } set { base.PrecisionLevel = value; } }

        public string IncludeImage { get { return this.NeedImage.ToString(); } set { this.NeedImage = bool.Parse(value); } }

        public string ImageSizeParm { get { return base.ImageSizeParameter; } set { base.ImageSizeParameter = value; } }

        public string UnitsText { get { return base.Units; } set { base.Units = value; } }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)] 
		public override bool ImplementPerformStep()
        {
            // The models are fetched on each run, not when the step is built.
            mMathModel = MainModel.MathLibraryExecutor;
            mStringModel = MainModel.StringLibraryExecutor;

            // This has to work like the Report Step does it. 
            // Report issues both a report via the Automation.Report and an actual to the model via Model.ActualText.
            // We don't need to issue to the Automation report, since the framework will send to the automation report
            // (provided Automation.AutomationReportMode is set)

            string sub;
            // An empty or null ReportValue selects the text path. Otherwise ReportValue is
            // evaluated as a math expression.
            if (string.IsNullOrEmpty(ReportValue))
            {
                // Report is populated for an Instructions list->Report + Meas being used to output a value to the automation report.

                sub = mStringModel.SurroundVariableClausesInDoubleQuotes(this.ReportText);
                sub = FrameworkApi.Framework.Api.Singletons.Evaluator.SubstituteVars(sub);
                sub = mStringModel.Execute(sub, FrameworkApi.Framework.Api.Singletons.Evaluator);
                sub = mStringModel.RemoveOperators(sub);
                if (mParseValues())
                {
                    // The stored index is one-based, so "1" becomes 0. Non-numeric text makes
                    // int.Parse throw.
                    var indexToUse = int.Parse(IndexToUseOneBased) - 1;
                    sub = Utils.GetParsedValue(sub, ParseCharacters, indexToUse, "Text");
                }
            }
            else
            {
                // Report Value is populated for a UDA Automation SCPI command that calls a report and passes in a math expression.
                sub = mMathModel.Execute(ReportValue, FrameworkApi.Framework.Api.Singletons.Evaluator);
            }

            // A report measurement needs a precision.
            if (string.IsNullOrEmpty(this.Precision))
            {
                ActualText = sub;
            }
            else
            {
                ActualValue = sub;
            }

			// The result is stored before this call, so the base step reports the new result.
			return base.ImplementPerformStep();
        }

        /// <summary>
        /// Parsing is on only when ParseCharacters is neither null nor empty.
        /// </summary>
        private bool mParseValues()
        {
            return !string.IsNullOrEmpty(ParseCharacters);
        }
    }
}
