/*
 * Step that presets the scope through FW.Run, either as a test step with no session given or on a
 * session passed to Execute.
 */
namespace Agilent.N5467A.FwAdapter1.Steps
{
	using System.Security.Permissions;
	using Agilent.N5467A.FrameworkApi;
	using AgilentATE.Framework;
	using TestStepLib.Steps;
	using System.Xml.XPath;

	[System.Reflection.Obfuscation(Exclude=true)]
	public class UdaDefaultSetupStep : TestStep, IUdaDefaultSetupStep
	{
		public UdaDefaultSetupStep()
			: base()
		{
		}

		// Required for the serialization system to reconstitute previously persisted steps.
		public UdaDefaultSetupStep(IXPathNavigable xmlImplementation)
			: base()
		{
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			FW.Run.DoScopePreset();
			return true;
		}

		public void Execute(IFwSiclAdapter siclAdapter)
		{
			// The adapter is converted back to the framework Sicl before the preset is sent on it.
			AgtAppUtilClass.Sicl io = ClassConverters.ToFwType(siclAdapter);
			FW.Run.DoScopePreset(io);
		}
	}
}
