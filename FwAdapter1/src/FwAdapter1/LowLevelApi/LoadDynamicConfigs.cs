/*
 * Handles the LoadDynamicConfigs low-level command, which hands a config definition file path to
 * the config singleton. The constructor marks the command invalid when no argument is given, Is
 * selects matching command lines, and Do checks that the file exists before loading it. The
 * command references no connection, variable or config, so its reference queries answer false and
 * renames do nothing.
 */
using System;
using System.IO;
using Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
    public class LoadDynamicConfigs : LowLevelApiCommand
    {
        public LoadDynamicConfigs(string commandLine)
            : base(commandLine, false)
        {
            if (!string.IsNullOrEmpty(InvalidReason))
            {
                return;
            }
            // Only a missing argument is rejected; extra arguments are accepted, and Do reads just
            // the first one.
            if (NumParameters < 1)
            {
                InvalidReason = "LoadDynamicConfigs requires one argument: full path to config definition file.\r\nExample: LoadDynamicConfigs c:\\temp\\MyConfigDefinitions.xml";
            }
        }

        internal static bool Is(string commandLine)
        {
            return commandLine.Equals("LoadDynamicConfigs") || commandLine.StartsWith("LoadDynamicConfigs ");
        }

        protected override string Do()
        {
            string pathToConfigDef = this.GetParameter(1);

            // Checking here gives an error naming both the step's command line and the path before
            // the config loader is reached.
            if (!File.Exists(pathToConfigDef))
            {
                throw new ArgumentException("Cannot execute step: " + CommandLine + "\nReason: File does not exist: " + pathToConfigDef);
            }

            Api.Singletons.Config.LoadDynamicConfigs_RequiresFsl17(pathToConfigDef);
            return string.Empty;
        }

        #region Overrides of LowLevelApiCommand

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
        #endregion
    }
}
