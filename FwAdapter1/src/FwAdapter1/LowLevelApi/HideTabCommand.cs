/*
 * Parses and runs the HideTab low-level command: the constructor checks the argument count, Is
 * picks out command lines meant for it, and Do asks the framework view to hide the named tab. The
 * command refers to no connection, internal variable or config, so every reference query answers
 * false and every rename does nothing.
 */
using AgilentATE.Framework;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
    public class HideTabCommand : LowLevelApiCommand
    {
        internal HideTabCommand(string commandLine)
            : base(commandLine, false)
        {
            // Keep the parse error the base constructor already set instead of overwriting it with
            // the argument-count message.
            if (!string.IsNullOrEmpty(InvalidReason))
            {
                return;
            }
            if (NumParameters != 1)
            {
                InvalidReason = "HideTab requires one argument: name of generated app tab. Currently suported: \"Set Up\" and \"Select Tests\". \r\nExample: Arsl \"HideTab \"Set Up\"\nArgument quotes are required if the tab name contains spaces";
            }
        }

        internal static bool Is(string commandLine)
        {
            // Matching only the bare name or the name plus a space keeps a line such as "HideTabs"
            // from being taken for this command.
            return commandLine.Equals("HideTab") || commandLine.StartsWith("HideTab ");
        }

        protected override string Do()
        {
            // Parameter indices are 1-based, so this is the single tab-name argument.
            FW.View.HideTab(GetParameter(1));
            return string.Empty;
        }
        #region Overrides of LowLevelApiCommand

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

        #endregion
    }
}
