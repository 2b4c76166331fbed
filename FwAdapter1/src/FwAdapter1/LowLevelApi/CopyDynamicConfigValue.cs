/*
 * Implements the CopyDynamicConfigValue command, which takes a dynamic config variable name and an
 * internal text variable name. The constructor checks that both arguments are present. Do reads
 * the config value and stores it as a setting named after the text variable. The reference methods
 * support renames: parameter 1 is a config name, parameter 2 is an internal variable name, and no
 * connection is ever referenced.
 */
using System;
using static Agilent.N5467A.FrameworkApi.Framework.Api.Singletons;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
    /// <summary>
    /// Copies the value of a dynamic config variable to a user-specified uda variable
    /// </summary>
    public class CopyDynamicConfigValue : LowLevelApiCommand
    {
        /// <summary>
        /// If this command has syntax errors, InvalidReason will be non-null and will explain what's wrong
        /// </summary>
        /// <param name="commandLine"></param>
        public CopyDynamicConfigValue(string commandLine)
            : base(commandLine, false)
        {
            // A parse error already reported by the base constructor is kept, and the argument
            // count is checked only when there was none.
            if (!string.IsNullOrEmpty(InvalidReason))
                return;

            // Only a missing argument is rejected; parameters beyond the second are accepted.
            if (NumParameters < 2)
                InvalidReason =
                    "CopyDynamicConfigValue requires two arguments: source (dynamic config variable name) and target (internal text variable name).\r\n" +
                    "Example: CopyDynamicConfig myConfigVar myTextVar";
        }

        /// <summary>
        /// Indicates whether the command line starts with the CopyDynamicConfigValue command
        /// </summary>
        /// <param name="commandLine"></param>
        /// <returns></returns>
        internal static bool Is(string commandLine)
        {
            // Matches the bare name or the name followed by a space, case-sensitively;
            // "CopyDynamicConfigValueX" or a line with leading spaces does not match.
            return commandLine.Equals("CopyDynamicConfigValue") || commandLine.StartsWith("CopyDynamicConfigValue ");
        }
        protected override string Do()
        {
            // For "CopyDynamicConfigValue SignalType myText", this reads config SignalType and,
            // below, stores it under the setting "RESERVED_UDA_STR_myText".
            var configToCopy = Config.GetVariable(GetParameter(1));
            // The prefix turns the internal text variable name into the settings key under which
            // that variable's value is held.
            var variableToSetWith = "RESERVED_UDA_STR_" + GetParameter(2);
            Settings.SetSetting(variableToSetWith, configToCopy);
            return string.Empty;
        }

        internal override bool ReferencesInternalVariable(string variableName)
        {
            // Exact, case-sensitive comparison against the target text variable, parameter 2.
            return GetParameter(2) == variableName;
        }
        internal override bool ReferencesConfig(string configName)
        {
            return GetParameter(1) == configName;
        }
        /// <summary>
        /// Renames parameter 1 only when it currently equals currentName; otherwise the command
        /// line is left as it is.
        /// </summary>
        internal override void ChangeConfigReference(string currentName, string newName)
        {
            if (!ReferencesConfig(currentName))
                return;
                
            ChangeParameter(1, newName);
        }

        internal override void ChangeInternalVariableReference(string currentName, string newName)
        {
            if (ReferencesInternalVariable(currentName))
                ChangeParameter(2, newName);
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
