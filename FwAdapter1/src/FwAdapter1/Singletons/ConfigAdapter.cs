/*
 * Implements IFwConfig: variable reads and writes go to the TestStepLib Config singleton, while
 * loading and writing config files go to FW.Configs.
 */
namespace Agilent.N5467A.FwAdapter1.Singletons
{
	using Agilent.N5467A.FrameworkApi;
	using AgilentATE.Framework;
	using TestStepLib;

	public class ConfigAdapter : IFwConfig
	{
		public bool SetVariable(string var, string value)
		{
			return Config.GetInstance().SetVariable(var, value);
		}

		public string GetVariable(string var)
		{
			return Config.GetInstance().GetVariable(var);
		}

		public void LoadDynamicConfigs_RequiresFsl17(string fullPath)
		{
			AgilentATE.Framework.FW.Configs.AddConfigs(fullPath);
		}

		public void WriteTaggedConfigsToFie_RequiresFsl17(string tag,string fullPath)
		{
			AgilentATE.Framework.FW.Configs.WriteTaggedConfigsToFile(tag, fullPath);
		}
	}
}
