using System.Threading;
using static AgilentATE.Framework.FW;
using AgtAppUtilClass;

namespace Agilent.N5467A.FwAdapter1.LowLevelApi
{
	/// <summary>
	/// Defines a change connections command. 
	/// </summary>
	public class ChangeConnectionCommand : LowLevelApiCommand
	{
        /// <summary>
        /// If this command has syntax errors, InvalidReason will be non-null and will explain what's wrong
        /// </summary>
        /// <param name="commandLine"></param>
        internal ChangeConnectionCommand(string commandLine) : base(commandLine, false)
        {
            // Keep the parse error the base constructor found rather than replace it.
            if (!string.IsNullOrEmpty(InvalidReason)) 
                return;

            // Parameters after the first are accepted and ignored.
            if (NumParameters < 1)
                InvalidReason = "ChangeConnection requires one argument: connection name. \r\n" +
                                "Example: ChangeConnection ConnInstructionsForModeB" +
                                "\nArgument quotes are optional";
        }

        /// <summary>
        /// Indicates whether the command line starts with the ChangeConnection command
        /// </summary>
        /// <param name="commandLine"></param>
        /// <returns></returns>
        internal static bool Is(string commandLine)
        {
            // Needs an exact name or the name plus a space, so "ChangeConnectionX" does not match.
            // Case matters.
            return commandLine.Equals("ChangeConnection") || commandLine.StartsWith("ChangeConnection ");
        }

	    protected override string Do()
        {
            
            // Suppress the UDA app dialog for the duration of the ChangeConnection operation, which may be a while since the user is going to be asked connect external gear. 
            // We suppress it rather than closing it for two reasons: it's simpler; and the user may want to see what the test plan is up to.
            try
            {
                // Posted, not awaited, so the dialog may still be visible briefly after
                // ChangeConnection starts.
                Utils.ParentDialog.BeginInvoke(new System.Action(mHideRunDialog));
                Connection.ChangeConnection(this.GetParameter(1));
            }
	        finally
	        {
                // In finally, so the dialog is made visible again even when ChangeConnection
                // throws.
                Utils.ParentDialog.BeginInvoke(new System.Action(mShowRunDialog));
                System.Threading.Thread.Sleep(1);  // gives the runDialog a chance to get handled since it was issued to the gui thread
	        }
           
            return string.Empty;
        }

	    private void mHideRunDialog()
        {
            Utils.ParentDialog.Opacity = 0d;
        }
        private void mShowRunDialog()
        {
            Utils.ParentDialog.Opacity = 1d;
        }

        /// <summary>
        /// Parameter 1 is the connection name; the comparison is exact and case-sensitive.
        /// </summary>
        internal override bool ReferencesConnection(string connectionName)
        {
            return GetParameter(1) == connectionName;
        }

        internal override void ChangeInternalVariableReference(string currentName, string newName)
        {
            // Do nothing. This command cannot reference an internal variable
        }

        internal override void ChangeConnectionReference(string currentName, string newName)
        {
            if (ReferencesConnection(currentName))
                ChangeParameter(1, newName);
        }

        /// <summary>
        /// Unlike the other commands, this one reports itself as a connection change.
        /// </summary>
        public override bool IsConnectionChangeCommand => true;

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
