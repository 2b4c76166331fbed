/*
 * Compliance step that reports a user-defined final result. It chooses the text or value to
 * report, runs it through the math library executor, checks that the evaluator accepts it, then
 * hands over to the ComplianceStep base. Its string properties wrap base fields such as
 * PassLimits, ActualDescriptor and Units.
 */
namespace Agilent.N5467A.FwAdapter1.Steps
{
	using System;
	using System.Reflection;
	using System.Security.Permissions;
	using Agilent.N5467A.FrameworkApi;
	using Agilent.N5467A.FrameworkApi.Framework;
	using Agilent.N5467A.GeneratedAppCore;
	using static Agilent.N5467A.GeneratedAppCore.MainModel;
	using TestStepLib;
	using TestStepLib.Steps;
	using System.Xml.XPath;


	[System.Reflection.Obfuscation(Exclude=true)]
	public class UdaFinalResultStep : ComplianceStep, IUdaFinalResultStep
	{
		public UdaFinalResultStep()
			: base()
		{
		}

		public UdaFinalResultStep(IXPathNavigable xmlImplementation)
			: base()
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaFinalResultStep, encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		public ComplianceLimits Limits
		{
			get
			{
				return this.PassLimits;
			}

			set
			{
				this.PassLimits = value;
			}
		}

		public string Label
		{
			get
			{
				return this.ActualDescriptor;
			}

			set
			{
				this.ActualDescriptor = value;
			}
		}

		public string ReportText
		{
			get;
			set;
		}

		public string ReportValue
		{
			get;
			set;
		}

		public string FormatNumericResult
		{
			get
			{
				return this.FormatNumericUsingSciNotation.ToString();
			}

			set
			{
				// bool.Parse throws on anything but True or False, in any case.
				this.FormatNumericUsingSciNotation = bool.Parse(value);
			}
		}

		public string IncludeImage
		{
			get
			{	
				return this.NeedImage.ToString();
			}

			set
			{
				this.NeedImage = bool.Parse(value);
			}
		}

		public string ImageSizeParm
		{
			get
			{
				return this.ImageSizeParameter;
			}

			set
			{
				this.ImageSizeParameter = value;
			}
		}
		
		public string Precision
		{
			get
			{
				return this.PrecisionLevel;
			}

			set
			{
				this.PrecisionLevel = value;
			}
		}

		public string UnitsText
		{
			get
			{
				return this.Units;
			}

			set
			{
				this.Units = value;
			}
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// ReportText wins when it has text; a null or empty ReportText falls back to
			// ReportValue.
			this.ActualValue = string.IsNullOrEmpty(this.ReportText) ? this.ReportValue : this.ReportText;

			this.ActualValue = MathLibraryExecutor.Execute(this.ActualValue, Api.Singletons.Evaluator);

			try
			{
				// Evaluated only as a check, and the result is dropped; an unknown variable or a
				// non-numeric result throws here and is rewrapped with a message naming the
				// expression.
				Api.Singletons.Evaluator.Evaluate(this.ActualValue);
			}
			catch (Exception e)
			{
				var msg = "Error processing final result vaue: " + this.ActualValue + "\n\nPossible causes:\n" + "- The expression contains non-existent or uninitialized variables\n" + "- The expression evaluates to a non-numeric value\n";
				throw new Exception(msg, e);
			}

			// The base step runs with ActualValue left as the math-library output.
			return base.ImplementPerformStep();
		}
	}
}
