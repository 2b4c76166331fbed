/*
 * Low-level API command that passes its single argument to the framework automation's ExecuteArsl.
 */
namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
	using AgilentATE.Framework;

	public class ExecuteArslCommand : LowLevelApiCommand
	{
		internal ExecuteArslCommand(string commandLine) : base(commandLine, false)
		{
			// The base constructor parses the line; if it has already marked it invalid, that
			// reason is kept.
			if (!string.IsNullOrEmpty(this.InvalidReason))
			{
				return;
			}

			// Exactly one argument is accepted; with zero, two or more the command is marked
			// invalid.
			if (this.NumParameters != 1)
			{
				this.InvalidReason = "Arsl requires one argument: arsl command. \r\nExample: Arsl \"SelectedTests 1\"" + "\nArgument quotes are required if the command contains spaces";
			}
		}

		internal static bool Is(string commandLine)
		{
			// Matches the bare name or the name followed by a space, so a longer word such as
			// ExecuteArslX is not taken.
			return commandLine.Equals("ExecuteArsl") || commandLine.StartsWith("ExecuteArsl ");
		}

		protected override string Do()
		{
			FW.Automation.ExecuteArsl(this.GetParameter(1));
			return string.Empty;
		}

		internal override bool ReferencesConnection(string connectionName)
		{
			return false;
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
		}

		internal override void ChangeConnectionReference(string currentName, string newName)
		{
		}

		internal override bool ReferencesInternalVariable(string variableName)
		{
			return false;
		}

		internal override bool ReferencesConfig(string variableName)
		{
			return false;
		}

		internal override void ChangeConfigReference(string currentName, string newName)
		{
		}
	}
}
