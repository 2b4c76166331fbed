/*
 * Presents a framework ComplianceLimits object through IFwComplianceLimits, reading and writing
 * straight through to the wrapped object so changes are seen on both sides.
 */
namespace Agilent.N5467A.FwAdapter1.Classes
{
	using Agilent.N5467A.FrameworkApi;
	using Agilent.N5467A.FrameworkApi.Framework;
	using TestStepLib.Steps;

	public class ComplianceLimitsAdapter : IFwComplianceLimits
	{
		private readonly ComplianceLimits mFwObject;

		public ComplianceLimitsAdapter(ComplianceLimits fwObject)
		{
			this.mFwObject = fwObject;
		}
		
		public LimitsType Type
		{
			get
			{
				// The limit type exists as two enums, so EnumConverters translates it on every get
				// and set.
				return EnumConverters.ToUdaType(this.mFwObject.Type);
			}

			set
			{
				this.mFwObject.Type = EnumConverters.ToFwType(value);
			}
		}
		
		public string Max
		{
			get
			{
				return this.mFwObject.Max;
			}

			set
			{
				this.mFwObject.Max = value;
			}
		}
		
		public string Min
		{
			get
			{
				return this.mFwObject.Min;
			}

			set
			{
				this.mFwObject.Min = value;
			}
		}
		
		public int PrecisionLevel
		{
			get
			{
				return this.mFwObject.PrecisionLevel;
			}

			set
			{
				this.mFwObject.PrecisionLevel = value;
			}
		}
		
		public bool Evaluate(IFwEvaluator eval, double value, ref double margin)
		{
			// The evaluator is converted back to its framework type first; margin is passed by
			// reference so the framework sets it for the caller.
			return this.mFwObject.Evaluate(ClassConverters.ToFwType(eval), value, ref margin);
		}
	}
}
