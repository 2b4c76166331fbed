/*
 * Stands in for a command line that no known command matches. Its constructor marks it invalid
 * unconditionally, so it can never run successfully. The reference queries all answer false, while
 * the rename methods and Do throw NotImplementedException.
 */
using System;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
    public class NullCommand:  LowLevelApiCommand
    {
        public NullCommand(string commandLine)
            : base(commandLine, false)
        {
            // Overwrites any reason set by the base parse, so the message always names the whole
            // unrecognised command line.
            InvalidReason = "Unknown or invalid command: " + commandLine;
        }

        // We don't know this command, so we can't know about internal variables
        internal override bool ReferencesInternalVariable(string variableName)
        {
           return false;
        }

        internal override bool ReferencesConfig(string variableName)
        {
            return false;
        }

        internal override bool ReferencesConnection(string connectionName)
        {
            return false;
        }

        /// <summary>
        /// Unlike the reference queries, which return false, the three rename methods throw when
        /// called.
        /// </summary>
        internal override void ChangeInternalVariableReference(string currentName, string newName)
        {
            throw new NotImplementedException();
        }

        internal override void ChangeConfigReference(string currentName, string newName)
        {
            throw new NotImplementedException();
        }

        internal override void ChangeConnectionReference(string currentName, string newName)
        {
            throw new NotImplementedException();
        }

        protected override string Do()
        {
            throw new NotImplementedException();
        }
        
    }
}
