/*
 * Implements the HideConfig command, which hides one config variable named by its first parameter.
 * The constructor rejects a command line without that argument. The reference methods report and
 * rename only that config; internal variables and connections are never referenced, so their
 * rename methods do nothing.
 */
using System;
using static AgilentATE.Framework.FW;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
    /// <summary>
    /// Defines a hide config command. 
    /// </summary>
    public class HideConfigCommand : LowLevelApiCommand
    {
        public HideConfigCommand(string commandLine)
            : base(commandLine, false)
        {
            // A parse error from the base constructor takes precedence over the argument-count
            // check.
            if (!string.IsNullOrEmpty(InvalidReason))
                return;

            if (NumParameters < 1)
                InvalidReason =
                    "HideConfig requires one argument: config variable name.\r\n" +
                    "Example: HideConfig SignalType";
        }

        internal static bool Is(string commandLine)
        {
            // Matches "HideConfig" alone or followed by a space, case-sensitively; any other
            // prefix is not this command.
            return commandLine.Equals("HideConfig") || commandLine.StartsWith("HideConfig ");
        }

        protected override string Do()
        {
            // Hides the config named by the first parameter and returns an empty result.
            Configs.Hide(GetParameter(1), true);

            return string.Empty;
        }

        internal override bool ReferencesInternalVariable(string variableName)
        {
            return false;
        }

        internal override bool ReferencesConfig(string configName)
        {
            // Exact, case-sensitive match on the config name in parameter 1.
            return GetParameter(1) == configName;
        }

        internal override void ChangeInternalVariableReference(string currentName, string newName)
        {
        }

        internal override void ChangeConfigReference(string currentName, string newName)
        {
            // Renames only a matching reference, so calling this for an unrelated config leaves
            // the command unchanged.
            if (!ReferencesConfig(currentName))
                return;
                
            ChangeParameter(1, newName);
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
