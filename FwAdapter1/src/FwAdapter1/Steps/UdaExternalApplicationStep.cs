namespace Agilent.N5467A.FwAdapter1.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.IO;

    using Agilent.N5467A.Basics;
    using Agilent.N5467A.FrameworkApi;
    using Agilent.N5467A.GeneratedAppCore;

    using AgtAppUtilClass;

    using TestStepLib.Steps;
    using Framework = Agilent.N5467A.FrameworkApi.Framework;
    using Utils = Agilent.N5467A.GeneratedAppCore.Utils;

    /// <summary>
    /// Test step that launches an external application and waits for its output file.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UdaExternalApplicationStep : TestStep, IUdaExternalApplicationStep
    {
        #region Constants

        /// <summary>
        /// The message for when the user stopped the external application.
        /// </summary>
        private const string UserStoppedMessage = "The test will be stopped, but the external application will not be notified.";

        #endregion

        #region Fields

        /// <summary>
        /// The product type we are generating code for
        /// </summary>
        private GeneratedProductType mGeneratedProductType;

        /// <summary>
        /// The args to be passed
        /// </summary>
        private string mArgs = string.Empty;

        /// <summary>
        /// The execute full path used for launching procedure
        /// </summary>
        private string mExecuteFullPath = string.Empty;

        /// <summary>
        /// The script file name
        /// </summary>
        private string mScriptFileName = string.Empty;

        /// <summary>
        /// The output full path to look for
        /// </summary>
        private string mOutputFullPath = string.Empty;

        /// <summary>
        /// The working directory
        /// </summary>
        private string mWorkingDirectory = string.Empty;

        /// <summary>
        /// The time remaining, in milliseconds, before the wait times out
        /// </summary>
        private int mTimeInMilliSecondsRemaining;

        /// <summary>
        /// The timeout in milliseconds.
        /// </summary>
        private int mTimeoutInMilliseconds;

        /// <summary>
        /// Whether to use the timeout value to terminate the running application
        /// </summary>
        private bool mUseTimeout;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UdaExternalApplicationStep"/> class.
        /// </summary>
        public UdaExternalApplicationStep()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UdaExternalApplicationStep"/> class.
        /// </summary>
        /// <param name="xmlImplementation">
        /// The XML implementation to restore the properties from.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Thrown when <paramref name="xmlImplementation"/> is null.
        /// </exception>
        public UdaExternalApplicationStep(System.Xml.XPath.IXPathNavigable xmlImplementation)
        {
            if (xmlImplementation == null)
            {
                throw new ArgumentException("While restoring a UdaExternalApplicationStep, encountered a null xmlImplementation.");
            }

            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Arguments for the parameter line
        /// </summary>
        public string Args
        {
            get
            {
                // Variables are substituted on every read, so the value follows the current
                // evaluator state; the field keeps the raw text.
                return Framework.Api.Singletons.Evaluator.SubstituteVars(mArgs);
            }

            set
            {
                mArgs = value;
            }
        }

        /// <summary>
        /// Gets or sets the Executable to Run
        /// </summary>
        public string ExecuteFullPath
        {
            get
            {
                // A null raw value reads as empty instead of being passed to SubstituteVars.
                if (mExecuteFullPath == null)
                {
                    return string.Empty;
                }

                var subbedExecuteFullPath = Framework.Api.Singletons.Evaluator.SubstituteVars(mExecuteFullPath);
                return subbedExecuteFullPath.Trim();
            }

            set
            {
                mExecuteFullPath = value;
            }
        }

        /// <summary>
        /// Gets or sets the Output File to Parse Full Path
        /// </summary>
        public string OutputFullPath
        {
            get
            {
                if (mOutputFullPath == null)
                {
                    return string.Empty;
                }

                var subbedOutputFullPath = Framework.Api.Singletons.Evaluator.SubstituteVars(mOutputFullPath);
                return subbedOutputFullPath.Trim();
            }

            set
            {
                mOutputFullPath = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use timeout].
        /// </summary>
        /// <value><c>true</c> if [use timeout]; otherwise, <c>false</c>.</value>
        public string UseTimeout
        {
            get
            {
                return mUseTimeout.ToString();
            }

            set
            {
                // bool.Parse throws for anything but true/false in any case.
                mUseTimeout = bool.Parse(value);
            }
        }

        /// <summary>
        /// Gets or sets the timeout in terms of milliseconds.
        /// </summary>
        /// <value>The timeout in milliseconds.</value>
        public string TimeoutInMilliseconds
        {
            get
            {
                return mTimeoutInMilliseconds.ToString();
            }

            set
            {
                // int.Parse throws for text that is not a whole number within int range.
                mTimeoutInMilliseconds = int.Parse(value);
            }
        }

        /// <summary>
        /// Gets or sets the Working Directory for the running application. Leave blank for the same executable directory we are running.
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                if (mWorkingDirectory == null)
                {
                    return string.Empty;
                }

                var subbedWorkingDirectory = Framework.Api.Singletons.Evaluator.SubstituteVars(mWorkingDirectory);
                return subbedWorkingDirectory.Trim();
            }

            set
            {
                mWorkingDirectory = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the generated product 
        /// </summary>
        public string GeneratedProductType
        {
            get
            {
               return mGeneratedProductType.ToString();
            }

            set
            {
                // Enum.Parse throws for a name that is not a GeneratedProductType member; the name
                // must match in case.
                mGeneratedProductType = (GeneratedProductType)Enum.Parse(typeof(GeneratedProductType), value);
            }
        }

        /// <summary>
        /// Gets or sets the Script file to run
        /// </summary>
        public string ScriptFileName
        {
            get
            {
                if (mScriptFileName == null)
                {
                    return string.Empty;
                }

                var subbedScriptFileName = Framework.Api.Singletons.Evaluator.SubstituteVars(mScriptFileName);
                return subbedScriptFileName.Trim();
            }

            set
            {
                mScriptFileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the directory character.
        /// </summary>
        public string DirectoryChar { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Normal STEP execution
        /// </summary>
        /// <returns>
        /// Always true.
        /// </returns>
        [System.Security.Permissions.EnvironmentPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            // launched = true turns on the config path replacement in the arguments; Execute runs
            // without it.
            mExecute(true);
            return true;
        }

        /// <summary>
        /// Normal STEP execution
        /// </summary>
        /// <returns>
        /// An empty string.
        /// </returns>
        public string Execute()
        {
            mExecute(false);
            return string.Empty;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Normal STEP execution
        /// </summary>
        /// <param name="launched">
        /// Am I Launching this step for real or generating keywords?
        /// </param>
        private void mExecute(bool launched)
        {
            var process = new Process();

            try
            {
                // A leftover output file is deleted first, so the wait below only sees a file
                // written by this run.
                if (File.Exists(OutputFullPath))
                {
                    File.Delete(OutputFullPath);
                }

                string fullPath;
                // The raw text is used so the % tokens are replaced before variables are
                // substituted, when the arguments are set below.
                var args = mArgs;

                // With a script name, ExecuteFullPath is ignored and the script under
                // ExternalAppScripts runs with its arguments unchanged apart from variable
                // substitution.
                if (string.IsNullOrEmpty(ScriptFileName))
                {
                    fullPath = ExecuteFullPath;

                    if (launched)
                    {
                        string configPath;

                        switch (mGeneratedProductType)
                        {
                            case Basics.GeneratedProductType.Uda:
                                {
                                    configPath = Path.Combine(Framework.Api.Singletons.Settings.ApplicationDataUdaDir, "ExternalAppScripts");
                                    break;
                                }

                            case Basics.GeneratedProductType.App:
                                {
                                    configPath = Path.Combine(Framework.Api.Singletons.Settings.ApplicationDataAppDir, "ExternalAppScripts");
                                    break;
                                }

                            default:
                                {
                                    throw new ArgumentOutOfRangeException();
                                }
                        }

                        // DirectoryChar must be exactly one character, or char.Parse below throws;
                        // a null value also throws.
                        if (DirectoryChar == "/")
                        {
                            configPath = configPath.Replace("\\", "/");
                        }

                        // Ensures the path ends in exactly one separator before it is put into the
                        // arguments.
                        configPath = BasicStringUtils.TerminateStringWithOneInstanceOf(configPath, char.Parse(DirectoryChar));

                        args = BasicStringUtils.ReplaceDelimitedSubstring(
                            '%',
                            new List<string>() { "%CFG:", "%EV:", "%STG:" },
                            args,
                            configPath);

                        // Collapses doubled separators made when the inserted path, which ends in
                        // a separator, is followed by another one. For example, "C:\d\" followed
                        // by "\f" becomes "C:\d\f".
                        args = args.Replace(DirectoryChar + DirectoryChar, DirectoryChar);
                    }
                }
                else
                {
                    switch (mGeneratedProductType)
                    {
                        case Basics.GeneratedProductType.Uda:
                            {
                                fullPath = Path.Combine(Framework.Api.Singletons.Settings.ApplicationDataUdaDir, "ExternalAppScripts");
                                break;
                            }

                        case Basics.GeneratedProductType.App:
                            {
                                fullPath = Path.Combine(Framework.Api.Singletons.Settings.ApplicationDataAppDir, "ExternalAppScripts");
                                break;
                            }

                        default:
                            {
                                throw new ArgumentOutOfRangeException();
                            }
                    }

                    fullPath = Path.Combine(fullPath, ScriptFileName);
                }

                process.StartInfo.Arguments = string.IsNullOrEmpty(args) ? string.Empty : Framework.Api.Singletons.Evaluator.SubstituteVars(args);
                process.StartInfo.FileName = fullPath;
                // An empty WorkingDirectory leaves the start directory to the Process defaults.
                process.StartInfo.WorkingDirectory = WorkingDirectory;

                // Reset time remaning to the previous specified timeout value.
                mTimeInMilliSecondsRemaining = mTimeoutInMilliseconds;

                process.Start();

                // Wait for process to return
                var fileWritable = false;

                // The step waits for the output file, not for the process to exit. It is done once
                // the file exists and can be opened for append, which means the writer has closed
                // it.
                while (!fileWritable && !mTimedOut())
                {
                    if (!File.Exists(OutputFullPath))
                    {
                        // Time is counted only inside mSleep, so the real wait can exceed the
                        // timeout by the time spent outside the sleeps.
                        this.mSleep();

                        if (Framework.Api.Singletons.RunManager.UserStopped)
                        {
                            Framework.Api.StaticMethods.Tell(UserStoppedMessage, Framework.EMsgType.Warning);
                            // On a user stop the process is left running; it is only disposed.
                            return;
                        }
                    }
                    else
                    {
                        UserMsg.WriteToLog("(External App Step) Output file created:" + OutputFullPath);

                        try
                        {
                            // Test if file is writable, i.e. closed by provider
                            var streamWriter = new StreamWriter(OutputFullPath, true);
                            UserMsg.WriteToLog("(External App Step) Output file writeable.");
                            streamWriter.Close();

                            fileWritable = true;
                        }
                        catch (IOException e)
                        {
                            // File is still open by provider, keep waiting
                            Debug.WriteLine("File open by provider" + e.Message);
                            this.mSleep();

                            if (Framework.Api.Singletons.RunManager.UserStopped)
                            {
                                Framework.Api.StaticMethods.Tell(UserStoppedMessage, Framework.EMsgType.Warning);
                                return;
                            }
                        }
                    }
                }

                // Reached only with UseTimeout on. A process that is still running is killed
                // before the step fails.
                if (mTimedOut())
                {
                    if (!process.HasExited)
                    {
                        process.Kill();
                    }

                    throw new ConstraintException("Timed out (exceeded " + TimeoutInMilliseconds + " ms)");
                }
            }
            finally
            {
                // Dispose releases the handle only; it does not stop a process that is still
                // running.
                process.Dispose();
            }
        }

        /// <summary>
        /// Returns true if the countdown of time has reached zero.
        /// </summary>
        /// <returns>True for timed out.</returns>
        private bool mTimedOut()
        {
            // Without UseTimeout the step can wait for the output file indefinitely.
            if (!mUseTimeout)
            {
                return false;
            }

            return mTimeInMilliSecondsRemaining <= 0;
        }

        /// <summary>
        /// Sleeps the specified amount of milliseconds.
        /// </summary>
        private void mSleep()
        {
            // The countdown moves in one-second steps. A 2500 ms timeout ends after three sleeps
            // (2500, 1500, 500, -500), about 3000 ms.
            const int Slice = 1000;

            System.Threading.Thread.Sleep(Slice);

            if (!mUseTimeout)
            {
                return;
            }

            mTimeInMilliSecondsRemaining -= Slice;
        }
        #endregion
    }
}
