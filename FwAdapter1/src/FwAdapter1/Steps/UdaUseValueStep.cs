/*
 * Base for test steps that obtain a value and hand it to a subclass's DoExecute. Each entry point
 * ends in mExecute, which calls mHandleInteraction to produce a debug message plus a scalar, a
 * double array or a string array, depending on InteractionType, then passes all four to DoExecute
 * and returns its string. The value comes from an instrument query over a connection, a file, the
 * math or string model, or the Interaction text itself, and can be split with ParseCharacters into
 * one indexed value or into all values. MathModel and StringModel are instance state:
 * ImplementPerformStep fills them from MainModel, while the Execute overloads use what the caller
 * supplied or what was set earlier.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using Agilent.N5467A.FrameworkApi;
using AgtAppUtilClass;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.GeneratedAppCore;
using AgilentATE.Framework;
using Agilent.N5467A.Basics;
using TestStepLib.Steps;
using Utils = Agilent.N5467A.GeneratedAppCore.Utils;
using Utilities = AgtAppUtilClass.Utilities;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class UdaUseValueStep : TestStep, IUdaUseValueStep
    {
        #region Fields
        /// <summary>
        /// Kept as text for serialization; the default "1" selects the first parsed value. It is
        /// parsed to an int on every run, so a non-numeric value makes any run throw, even for
        /// interaction types that never use it.
        /// </summary>
        private string mIndexToUseOneBased = "1";
        private string mInteraction = string.Empty;
        /// <summary>
        /// Stored as text and parsed with the invariant culture each time the property is read; a
        /// value that is unset or not an integer makes the getter throw.
        /// </summary>
        private string mTimeoutInMilliseconds;
        private bool mUseAllParsedValues = false;
        #endregion

        #region Abstract Members to Override

        /// <summary>
        /// Do not call this directly.
        /// Calling this for an execute is needed, but you do not want to skip the setup in ImplementPerformStep.
        /// </summary>
        public abstract string DoExecute(string debugRunMessage, string scalarResult,
                                         double[] doubleArrayResult, string[] stringArrayResult);

        #endregion

        #region Properties To Support Serialization

        /// <summary>
        /// Should be used to override the protected field if a model is set elsewhere.  This way IStep applications can set their own model
        /// </summary>
        protected IMathModel MathModel { get; set; }

        /// <summary>
        /// Should be used to override the protected field if a model is set elsewhere.  This way IStep applications can set their own model
        /// </summary>
        protected IStringModel StringModel { get; set; }

        /// <summary>
        /// Gets or sets which of the parsed values to use to update the variable. (1-based). This value is not used if the interaction
        /// does not have ParseCharacters.
        /// </summary>
        public string IndexToUseOneBased
        {
            get { return mIndexToUseOneBased; }
            set { mIndexToUseOneBased = value; }
        }

        /// <summary>
        /// Gets or sets the interaction to run.
        /// </summary>
        public string Interaction
        {
            // Variables are substituted on every read, so each use of Interaction during a run
            // sees the evaluator's current values while the stored text stays raw.
            get { return Api.Singletons.Evaluator.SubstituteVars(mInteraction); }
            set { mInteraction = value; }
        }

        /// <summary>
        /// Gets or sets the type of interaction.
        /// </summary>
        public string InteractionType { get; set; }

        /// <summary>
        /// Characters that split a reply into separate values; mParseValues decides from this
        /// whether parsing applies at all.
        /// </summary>
        public string ParseCharacters { get; set; }

        /// <summary>
        /// Gets or sets the name of the connection defined in ConnectionTable.
        /// </summary>
        /// <value>
        /// The name of the test named connection.
        /// </value>
        public string Target { get; set; }

        /// <summary>
        /// Gets or sets the I/O timeout in milliseconds used for queries.
        /// </summary>
        public long TimeoutInMilliseconds
        {
            get { return long.Parse(mTimeoutInMilliseconds, CultureInfo.InvariantCulture); }
            set { mTimeoutInMilliseconds = value.ToString(); }
        }

        /// <summary>
        /// Allow user to choose to use all parsed values.
        /// </summary>
        public string UseAllParsedValues
        {
            get
            {
                return this.mUseAllParsedValues.ToString();
            }

            set
            {
                // bool.Parse accepts "True" or "False" in any letter case and throws on anything
                // else, so the text from the getter round-trips.
                this.mUseAllParsedValues = bool.Parse(value);
            }
        }

        #endregion

        /// <summary>
        /// Lets TestExec execute this step.
        /// </summary>
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            // The TestExec path always replaces any models set earlier with the main model's
            // executors before running.
            MathModel = MainModel.MathLibraryExecutor;
            StringModel = MainModel.StringLibraryExecutor;

            mExecute(null);
            return true;
        }

        /// <summary>
        /// Executes using the specified models instead of TestEexcec.
        /// </summary>
        public string Execute()
        {
            // Runs with whatever MathModel and StringModel the instance already holds, and with no
            // connection, so query types look one up by Target.
            return mExecute(null);
        }

        /// <summary>
        /// Executes using the specified models instead of TestEexcec.
        /// </summary>
        public string Execute(IFwSiclAdapter io)
        {
            // A supplied connection is used directly for query types, skipping the lookup by
            // Target.
            return mExecute(ClassConverters.ToFwType(io));
        }

        /// <summary>
        /// Executes using the specified models instead of TestEexcec.
        /// </summary>
        public string Execute(IMathModel mathModel, IStringModel stringModel)
        {
            // The models stay set on the instance, so later calls to Execute() reuse them.
            MathModel = mathModel;
            StringModel = stringModel;
            return mExecute(null);
        }





        #region private methods

        private string mExecute(Sicl io)
        {
            string debugMessage;
            string scalarResult;
            double[] doubleArrayResult;
            string[] stringArrayResult;
            // DoExecute receives the debug message as its first argument; the value it returns is
            // what every Execute overload returns.
            mHandleInteraction(io, out debugMessage, out scalarResult, out doubleArrayResult, out stringArrayResult);
            return DoExecute(debugMessage, scalarResult, doubleArrayResult, stringArrayResult);
        }

        private void mHandleInteraction(Sicl io, out string debugRunMessage, out string scalarResult, out double[] doubleArrayResult, out string[] stringArrayResult)
        {
            // All outputs start empty or null, so DoExecute sees null arrays whenever a branch
            // produces only a scalar.
            debugRunMessage = string.Empty;
            scalarResult = string.Empty;
            doubleArrayResult = null;
            stringArrayResult = null;

            // Update IndexToUseOneBased to be zero based.
            int zeroBasedIndexToUse = int.Parse(this.IndexToUseOneBased) - 1;

            // Convert InteractionType string into InteractionType enum.
            InteractionType interactionType = (InteractionType)Enum.Parse(typeof(InteractionType), this.InteractionType);

            // Only branches whose results are numeric text leave this true; for example a query
            // reply " +1.25E-03\n" becomes "1.25E-03" at the end of the method.
            bool removePlus = true;

            switch (interactionType)
            {
                case Agilent.N5467A.Basics.InteractionType.ScpiQuery:
                case Agilent.N5467A.Basics.InteractionType.SiclQuery:
                    // With no connection passed in, the connection named by Target is taken from
                    // the I/O manager.
                    if (io == null)
                    {
                        var siclWrapper = Api.Singletons.IoManager.GetConnection(Target);
                        io = ClassConverters.ToFwType(siclWrapper.RealSicl);
                    }

                    string result = string.Empty;
                    // The step's timeout applies only to this exchange; the finally block restores
                    // the connection's previous timeout even when the query throws.
                    long oldTimeout = io.Timeout;
                    try
                    {
                        io.Timeout = TimeoutInMilliseconds;
                        // Real-time measurement data commands are read as a block of doubles
                        // instead of a text reply, so result stays empty on this path.
                        if (Utils.IsInfiniiumRealtimeMeasureDataCommand(Interaction))
                        {
                            string measName = Utils.GetMeasNameFromMeasureDataCommand(Interaction);
                            ulong doubleArrayNumBytes = 0;

                            Utilities.SignalReader reader = Utilities.SignalReader.NewSignalReader(io, measName);
                            reader.ReadMeasurement(ref doubleArrayResult, ref doubleArrayNumBytes);

                            debugRunMessage = "wrote ";
                            // The message shows at most the first and last values; for example
                            // three values 1, 2 and 5 give "wrote 1,...,5 (3 values)".
                            switch (doubleArrayNumBytes)
                            {
                                case 0:
                                    debugRunMessage += "no values";
                                    break;
                                case 1:
                                    debugRunMessage += doubleArrayResult[0];
                                    break;
                                case 2:
                                    debugRunMessage += doubleArrayResult[0] + "," + doubleArrayResult[1];
                                    break;
                                default:
                                    debugRunMessage += doubleArrayResult[0] + ",...," + doubleArrayResult[doubleArrayNumBytes-1] +
                                                       " (" + doubleArrayNumBytes + " values)";
                                    break;
                            }
                        }
                        else
                        {
                            result = io.Query(Interaction);
                        }
                        
                    }
                    finally
                    {
                        io.Timeout = oldTimeout;
                    }

                    // With ParseCharacters set, the reply is split either into every value or into
                    // the one at the zero-based index; without it the whole reply is the scalar.
                    if (this.mParseValues())
                    {
                        if (this.mUseAllParsedValues)
                        {
                            stringArrayResult = Utils.GetAllParsedValues(result, this.ParseCharacters);
                            debugRunMessage = "wrote ";
                            switch (stringArrayResult.Length)
                            {
                                case 0:
                                    debugRunMessage += "no values";
                                    break;
                                case 1:
                                    debugRunMessage += stringArrayResult[0];
                                    break;
                                case 2:
                                    debugRunMessage += stringArrayResult[0] +
                                                       " | " +
                                                       stringArrayResult[1];
                                    break;
                                default:
                                    debugRunMessage += stringArrayResult[0] +
                                                       " | ... | " +
                                                       stringArrayResult[stringArrayResult.Length - 1] +
                                                       " (" + stringArrayResult.Length + " values)";
                                    break;
                            }

                            // The scalar is still empty when every value goes into the array, so
                            // there is nothing to trim.
                            removePlus = false;
                        }
                        else
                        {
                            scalarResult = Utils.GetParsedValue(result, this.ParseCharacters, zeroBasedIndexToUse, this.Interaction);
                        }
                    }
                    else
                    {
                        scalarResult = result;
                    }

                    break;
                case Agilent.N5467A.Basics.InteractionType.FileScpiQuery:
                {
                    // For this type Interaction is a file path, and the whole file is read as the
                    // reply.
                    var reader = new StreamReader(this.Interaction);
                    var readFileResults = reader.ReadToEnd();
                    reader.Close();
                    if (this.mParseValues())
                    {
                        scalarResult = Utils.GetParsedValue(readFileResults, this.ParseCharacters, zeroBasedIndexToUse, this.Interaction);
                    }
                    else
                    {
                        scalarResult = readFileResults;
                    }

                    // File contents are passed on untrimmed, so surrounding whitespace and a
                    // leading plus stay in the value.
                    removePlus = false;
                    break;
                }

                case Agilent.N5467A.Basics.InteractionType.MathCommand:
                {
                    // The math model first turns the interaction into evaluator input, and the
                    // evaluator then computes the value that is turned into text.
                    var evaluatorInput = this.MathModel.Execute(this.Interaction, Api.Singletons.Evaluator);
                    var evalResult = Api.Singletons.Evaluator.Evaluate(evaluatorInput);

                    // Specifically not logging math commands because they're supposed to happen entirely
                    // from C#. TestExec does not need to know about them.
                    scalarResult = evalResult.ToString();
                    break;
                }

                case Agilent.N5467A.Basics.InteractionType.VariableName:
                case Agilent.N5467A.Basics.InteractionType.Value:
                    // A variable name or literal value is taken as the substituted Interaction
                    // text itself and is trimmed at the end of the method.
                    scalarResult = this.Interaction;
                    break;
                case Agilent.N5467A.Basics.InteractionType.TextCommand:
                    // This rewrites the stored raw interaction before Interaction is read, so the
                    // string model below sees the quoted variable clauses.
                    this.mWrapInteractionVariableClausesInDoubleQuotes();
                    scalarResult = this.StringModel.Execute(this.Interaction, Api.Singletons.Evaluator);
                    scalarResult = this.StringModel.RemoveOperators(scalarResult);
                    
                    if (this.mParseValues())
                    {
                        if (this.mUseAllParsedValues)
                        {
                            stringArrayResult = Utils.GetAllParsedValues(scalarResult, this.ParseCharacters);
                            debugRunMessage = "wrote ";
                            switch (stringArrayResult.Length)
                            {
                                case 0:
                                    debugRunMessage += "no values";
                                    break;
                                case 1:
                                    debugRunMessage += stringArrayResult[0];
                                    break;
                                case 2:
                                    debugRunMessage += stringArrayResult[0] +
                                                       " | " +
                                                       stringArrayResult[1];
                                    break;
                                default:
                                    debugRunMessage += stringArrayResult[0] +
                                                       " | ... | " +
                                                       stringArrayResult[stringArrayResult.Length - 1] +
                                                       " (" + stringArrayResult.Length + " values)";
                                    break;
                            }
                        }
                        else 
                        {
                            scalarResult = Utils.GetParsedValue(scalarResult, this.ParseCharacters, zeroBasedIndexToUse, "Text"); 
                        }
                    }

                    removePlus = false;

                    break;

                default:
                    // Enum.Parse above already throws for text that names no InteractionType; this
                    // catches members that parse but have no branch here.
                    throw new ArgumentException("Unhandled InteractionType: " + interactionType);
            }

            if (removePlus)
            {
                scalarResult = scalarResult.Trim().TrimStart('+');
            }

            // Branches that built no message of their own report the final scalar, for example
            // "wrote 1.25E-03".
            if (string.IsNullOrEmpty(debugRunMessage))
            {
                debugRunMessage = "wrote " + scalarResult;
            }
        }

        private bool mParseValues()
        {
            // Any non-empty ParseCharacters turns parsing on; null or empty means the raw result
            // is used.
            return !string.IsNullOrEmpty(this.ParseCharacters);
        }

        private void mWrapInteractionVariableClausesInDoubleQuotes()
        {
            // Without a string model the interaction is left unchanged.
            if (StringModel == null)
            {
                return;
            }
            mInteraction = StringModel.SurroundVariableClausesInDoubleQuotes(mInteraction);
        }

        #endregion
    }
}
