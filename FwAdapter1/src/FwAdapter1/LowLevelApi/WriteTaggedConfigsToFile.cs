/*
 * Low-level API command that writes the configs carrying a given tag to a file through the config
 * singleton.
 */
namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
	using Agilent.N5467A.FrameworkApi.Framework;

	public class WriteTaggedConfigsToFile : LowLevelApiCommand
	{
		public WriteTaggedConfigsToFile(string commandLine)
			: base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(this.InvalidReason))
			{
				return;
			}

			// Needs at least a tag and a path; further arguments are ignored.
			if (this.NumParameters < 2)
			{
				this.InvalidReason = "WriteTaggedConfigsToFile requires two arguments: tag and full path.\r\nExample: WriteTaggedConfigsToFile myTag c:\\temp\\myfile.txt";
			}
		}

		internal static bool Is(string commandLine)
		{
			return commandLine.Equals("WriteTaggedConfigsToFile") || commandLine.StartsWith("WriteTaggedConfigsToFile ");
		}

		protected override string Do()
		{
			// Parameter 1 is the tag and parameter 2 the full path; for the example line these are
			// myTag and c:\temp\myfile.txt.
			Api.Singletons.Config.WriteTaggedConfigsToFie_RequiresFsl17(this.GetParameter(1), this.GetParameter(2));

			return string.Empty;
		}

		/// <summary>
		/// No variable, config or connection is referenced, so these queries return false and the
		/// renames do nothing.
		/// </summary>
		internal override bool ReferencesInternalVariable(string variableName)
		{
			return false;
		}

		internal override bool ReferencesConfig(string configName)
		{
			return false;
		}

		internal override void ChangeConfigReference(string currentName, string newName)
		{
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
		}

		internal override bool ReferencesConnection(string connectionName)
		{
			return false;
		}

		internal override void ChangeConnectionReference(string currentName, string newName)
		{
		}
	}
}
