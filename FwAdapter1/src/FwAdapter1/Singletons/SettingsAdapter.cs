/*
 * Implements IFwSettings by reading and writing the TestStepLib Settings singleton, fetched anew
 * on each call, and supplies two fixed names for user-defined add-ins.
 */
namespace Agilent.N5467A.FwAdapter1.Singletons
{
	using Agilent.N5467A.FrameworkApi;
	using TestStepLib;

	public class SettingsAdapter : IFwSettings
	{
		public string ApplicationDataDir
		{
			get
			{
				return Settings.GetInstance().ApplicationDataDir;
			}
		}

		public string ApplicationDataUdaDir
		{
			get
			{
				return Settings.GetInstance().ApplicationDataUdaDir;
			}
		}

		public string ApplicationDataAppDir
		{
			get
			{
				return Settings.GetInstance().ApplicationDataAppDir;
			}
		}

		public string ProgramFilesAppDir
		{
			get
			{
				return Settings.GetInstance().ProgramFilesAppDir;
			}
		}

		public string UserDefinedAddInConfigFileName
		{
			get
			{
				// Fixed names, not read from settings, so they stay the same whatever the
				// singleton holds.
				return "AddIn.xml";
			}
		}

		public string UserDefinedSubDir
		{
			get
			{
				return "uda";
			}
		}

		public bool SetSetting(string settingName, string newVal)
		{
			return Settings.GetInstance().SetSetting(settingName, newVal);
		}

		public string GetSetting(string variableName)
		{
			return Settings.GetInstance().GetSetting(variableName);
		}

		/// <summary>
		/// The interface's internal string variables are the singleton's settings, so these calls
		/// map to HasSetting and RemoveSetting.
		/// </summary>
		public bool HasInternalStringVar(string variableName)
		{
			return Settings.GetInstance().HasSetting(variableName);
		}

		public void RemoveInternalStringVar(string variableName)
		{
			Settings.GetInstance().RemoveSetting(variableName);
		}
	}
}
