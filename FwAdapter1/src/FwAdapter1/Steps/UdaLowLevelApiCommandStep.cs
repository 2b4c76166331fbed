using System;
using System.Security.Permissions;
using System.Xml.XPath;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FwAdapter1.LowLevelApi;
using Agilent.N5467A.GeneratedAppCore;
using TestStepLib.Steps;


namespace Agilent.N5467A.FwAdapter1.Steps
{
    /// <summary>
    /// Defines an Instructions test list step. 
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class UdaLowLevelApiCommandStep : TestStep, IUdaLowLevelApiCommandStep
    {
        /// <summary>
        /// Starting with a NullCommand means every forwarding member has an object to call, even
        /// before CommandLine is set.
        /// </summary>
        private LowLevelApiCommand mCommand = new NullCommand(string.Empty);
        
        public UdaLowLevelApiCommandStep()
		{
		}

        public UdaLowLevelApiCommandStep(IXPathNavigable xmlImplementation)
        {
			if ( xmlImplementation == null )
				throw new ArgumentException("While restoring a UdaLowLevelApiCommandStep, encountered a null xmlImplementation.");
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        /// <summary>
        /// The command line to be executed at this step during a run. 
		/// Every command must be known. Upon attempting to set this property, the function will return an implementation as described below. 
		/// See the UDA Programmer's Guide for a comprehensive list of commands and their implementation. 
        /// </summary>
        /// <example>
        /// This sets the test list step to execute an AutomationReport command line.
        /// <code>
        /// UdaLowLevelApiCommandStep llstepUdaReportMode = new UdaLowLevelApiCommandStep();
        ///  lstepUdaReportMode.CommandLine = "AutomationReportMode CLI";
        /// </code>
        /// </example>
        public string CommandLine
        {
            get { return this.mCommand.CommandLine; }
            set
            {
                // The recognizers are tried in this order and the first match wins, so a line
                // matching several gets the earlier type. Reordering changes which command is
                // built.
                if (LowLevelApi.ChangeConnectionCommand.Is(value))
				{
					this.mCommand = new ChangeConnectionCommand(value);
				}
                else if (LowLevelApi.HideTestGroupCommand.Is(value))
                {
                    this.mCommand = new HideTestGroupCommand(value);
                }
                else if (LowLevelApi.HideTestsCommand.Is(value))
                {
                    this.mCommand = new HideTestsCommand(value);
                }
                else if (LowLevelApi.HideConfigCommand.Is(value))
                {
                    this.mCommand = new HideConfigCommand(value);
                }
                else if (LowLevelApi.LoadDynamicConfigs.Is(value))
                {
                    this.mCommand = new LoadDynamicConfigs(value);
                }
                else if (LowLevelApi.CopyDynamicConfigValue.Is(value))
                {
                    this.mCommand = new CopyDynamicConfigValue(value);
                }
                else if (LowLevelApi.WriteTaggedConfigsToFile.Is(value))
                {
                    this.mCommand = new WriteTaggedConfigsToFile(value);
                }
                else if (LowLevelApi.ExecuteArslCommand.Is(value))
                {
                    this.mCommand = new ExecuteArslCommand(value);
                }
                else if (LowLevelApi.HideTabCommand.Is(value))
                {
					this.mCommand = new HideTabCommand(value);
				}
                else
                {
					// Unrecognized lines are kept as a NullCommand instead of throwing, so the
					// text still round-trips through CommandLine.
					this.mCommand = new NullCommand(value);
                }
            }
        }

        public bool IsConnectionChangeCommand => this.mCommand.IsConnectionChangeCommand;

        public string Command => this.mCommand.Command;


        /// <summary>
        /// Execute the script for this test step. 
        /// </summary>
        /// <example>
        /// </example>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)] 
		public override bool ImplementPerformStep()
        {
            // A run passes false and ignores the result. Execute passes true and returns the
            // command's text.
            this.mCommand.DoCommand(false);
            return true;
        }

        public string Execute()
        {
            return this.mCommand.DoCommand(true);
        }

        public string Validate()
        {
            return this.mCommand.Validate();
        }


        /// <summary>
        /// The reference queries and renames below all forward to the current command. Replacing
        /// CommandLine therefore also changes what they act on.
        /// </summary>
        public bool ReferencesConfig(string variableName)
        {
            return this.mCommand.ReferencesConfig(variableName);
        }

        /// <summary>
        /// If this command's reference to config name currentName, change to newName (in memory only, doesn't save anything)
        /// </summary>
        /// <param name="currentName"></param>
        /// <param name="newName"></param>
        public void ChangeConfigReference(string currentName, string newName)
        {
           // Renames affect only the in-memory command; nothing is saved here.
           this.mCommand.ChangeConfigReference(currentName, newName);
        }

        public bool ReferencesConnection(string connectionName)
        {
            return this.mCommand.ReferencesConnection( connectionName);
        }

        public void ChangeConnectionReference(string currentName, string newName)
        {
             this.mCommand.ChangeConnectionReference( currentName, newName);
        }

        public bool ReferencesInternalVariable(string variableName)
        {
            return this.mCommand.ReferencesInternalVariable(variableName);
        }

        public void ChangeInternalVariable(string currentName, string newName)
        {
            // This forwards to ChangeInternalVariableReference even though the method name drops
            // "Reference".
            this.mCommand.ChangeInternalVariableReference(currentName, newName);
        }


        /// <summary>
        /// The 0th parm is the command (not, strictly speaking, a parameter)
        /// </summary>
        /// <param name="parmNum"></param>
        /// <returns></returns>
        public string GetParameter(int parmNum)
        {
            // Index 0 returns Command and never reaches GetParameter, so parameters start at 1.
            return parmNum == 0 ? this.mCommand.Command : this.mCommand.GetParameter(parmNum);
        }
        
    }
}
