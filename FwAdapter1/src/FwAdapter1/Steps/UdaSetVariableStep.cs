/*
 * Step that stores a text value into a variable whose kind decides where it goes. Uda variables go
 * to the config singleton, internal string and reserved Uda number variables go to settings as
 * text, and every other kind goes to the evaluator as a number.
 */
namespace Agilent.N5467A.FwAdapter1.Steps
{
	using System;
	using System.Reflection;
	using Agilent.N5467A.FrameworkApi;
	using Agilent.N5467A.FrameworkApi.Framework;
	using Agilent.N5467A.GeneratedAppCore;
	using TestStepLib.Steps;
	using System.Xml.XPath;


	[System.Reflection.Obfuscation(Exclude=true)]
	public class UdaSetVariableStep : UdaUseValueStep, IUdaSetVariableStep
	{
		public const string PropertyViolationAction = "ViolationAction";

		private VariableType mVariableType;

		public UdaSetVariableStep()
			: base()
		{
		}

		public UdaSetVariableStep(IXPathNavigable xmlImplementation)
			: base()
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaSetVariableStep, " + "encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}
		
		public string VariableName
		{
			get;
			set;
		}
		
		public bool ValueIsNumeric
		{
			get;
			set;
		}

		public string VariableType
		{
			get
			{	
				return this.mVariableType.ToString();
			}

			set
			{
				// Enum.Parse is case-sensitive here and throws ArgumentException for a name that
				// is not a VariableType member.
				this.mVariableType = (VariableType)Enum.Parse(typeof(VariableType), value);
			}
		}

		/// <summary>
		/// Only textValue is used, and the result is always empty.
		/// </summary>
		public override string DoExecute(string unused, string textValue, double[] unused2, string[] unused3)
		{
			if (this.mVariableType == GeneratedAppCore.VariableType.Uda)
			{
				// An empty value would not persist correctly, so store a placeholder text instead.
				if (string.IsNullOrEmpty(textValue))
				{
					textValue = "(no value)";
				}

				Api.Singletons.Config.SetVariable(this.VariableName, textValue);
			}
			else if (this.mVariableType == GeneratedAppCore.VariableType.InternalString || this.mVariableType == GeneratedAppCore.VariableType.InternalReservedUdaNumber)
			{
				Api.Singletons.Settings.SetSetting(this.VariableName, textValue);
			}
			else
			{
				double value;
				try
				{
					// Parsed with the invariant culture, so 3.5 reads as 3.5 whatever the
					// machine's locale.
					value = double.Parse(textValue, System.Globalization.CultureInfo.InvariantCulture);
					// double.Parse accepts NaN as text, so it is rejected here to give the same
					// error as other non-numeric input.
					if (double.IsNaN(value))
					{
						throw new FormatException();
					}
				}
				catch (FormatException e)
				{
					// The reserved prefix is cut from the name shown in the message, so
					// RESERVED_UDA_NUM_x is reported as x.
					string varName = Api.StaticMethods.TrimStart(this.VariableName, "RESERVED_UDA_NUM_");

					string msg = "Cannot set internal variable '" + varName + "' to non-numeric value '" + textValue + "'";
					throw new FormatException(msg, e);
				}

				Api.Singletons.Evaluator.SetVar(this.VariableName, value);
			}

			return string.Empty;
		}
	}
}
