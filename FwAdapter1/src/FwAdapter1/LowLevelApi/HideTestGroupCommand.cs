/*
 * Low-level API command that hides the test group named by its first argument through FW.Tests.
 */
namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
	using AgilentATE.Framework;

	public class HideTestGroupCommand : LowLevelApiCommand
	{
		public HideTestGroupCommand(string commandLine) : base(commandLine, false)
		{
			if (!string.IsNullOrEmpty(this.InvalidReason))
			{
				return;
			}

			// Only a missing argument is rejected; any arguments after the first are ignored by
			// Do.
			if (this.NumParameters < 1)
			{
				this.InvalidReason = "HideTestGroup requires one argument: test group name.\r\nExample: HideTestGroup '10G Tests";
			}
		}

		internal static bool Is(string commandLine)
		{
			// Matches the bare name or the name followed by a space, not longer words that begin
			// with it.
			return commandLine.Equals("HideTestGroup") || commandLine.StartsWith("HideTestGroup ");
		}

		protected override string Do()
		{
			FW.Tests.HideTestGroup(this.GetParameter(1));
			return string.Empty;
		}

		/// <summary>
		/// The command names no variable, config or connection, so these lookups return false and
		/// the rename hooks do nothing.
		/// </summary>
		internal override bool ReferencesInternalVariable(string variableName)
		{
			return false;
		}

		internal override bool ReferencesConfig(string configName)
		{
			return false;
		}

		internal override bool ReferencesConnection(string connectionName)
		{
			return false;
		}

		internal override void ChangeInternalVariableReference(string currentName, string newName)
		{
		}

		internal override void ChangeConfigReference(string currentName, string newName)
		{
		}

		internal override void ChangeConnectionReference(string currentName, string newName)
		{
		}
	}
}
