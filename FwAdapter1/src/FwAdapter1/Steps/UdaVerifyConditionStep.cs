/*
 * Verifies an instrument condition. The step sends Query over the connection named by Target,
 * reads the reply as a number (optionally parsed by ParseCharacters and picked by a one-based
 * index), and checks it against compliance limits built from the Limits properties. When the check
 * fails, ViolationAction decides what happens: abort the run, fail the step, retry automatically
 * after a pause until an optional timeout, or prompt the user to retry, ignore or cancel. Most
 * settings are kept as text and parsed in Execute, so bad text only fails when the step runs.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.XPath;
using Agilent.Infiniium.AppFW.Remote.Exceptions;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1.Classes;
using Agilent.N5467A.GeneratedAppCore;
using AgtAppUtilClass.Utilities;
using TestStepLib.Steps;
using TestStepLib.Test;
using Framework = Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    /// <summary>
    /// Instances are filled from XML by Utils.SetPropertiesFromXmlImplementation or configured
    /// directly through the string properties.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class UdaVerifyConditionStep : TestStep, IUdaVerifyConditionStep
    {
        #region --- static methods ---

        private static DialogResult mPromptRetry(ConditionViolationAction action, string message)
        {
            var buttons = mMakeButtons(action);
            var defaultButton = mMakeDefaultButton(action);

            return Api.StaticMethods.Ask(message, "Problem Detected", buttons, defaultButton);
        }

        /// <summary>
        /// In both prompt layouts the default button is Retry: it is Button1 of RetryCancel and
        /// Button2 of AbortRetryIgnore.
        /// </summary>
        private static MessageBoxDefaultButton mMakeDefaultButton(ConditionViolationAction action)
        {
            if (action == ConditionViolationAction.PromptWithRetryCancel)
                return MessageBoxDefaultButton.Button1;
            if (action == ConditionViolationAction.PromptWithAbortRetryIgnore)
                return MessageBoxDefaultButton.Button2;
            return MessageBoxDefaultButton.Button1;
        }

        /// <summary>
        /// mPromptRetry is called only for the two prompt actions, so the retry prompt never uses
        /// the OK fallback.
        /// </summary>
        private static MessageBoxButtons mMakeButtons(ConditionViolationAction action)
        {
            if (action == ConditionViolationAction.PromptWithRetryCancel)
                return MessageBoxButtons.RetryCancel;
            if (action == ConditionViolationAction.PromptWithAbortRetryIgnore)
                return MessageBoxButtons.AbortRetryIgnore;
            return MessageBoxButtons.OK;
        }

        #endregion

        #region ctor

        public UdaVerifyConditionStep()
        {
        }

        public UdaVerifyConditionStep(IXPathNavigable xmlImplementation)
        {
            // Unlike the message step, this constructor rejects a null source with an
            // ArgumentException.
            if (xmlImplementation == null)
                throw new ArgumentException("While restoring a UdaVerifyConditionStep, encountered a null xmlImplementation.");

            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        #endregion

        #region properties

        public string Query
        {
            // Raw text is stored and variables are substituted on each read, so every retry in
            // Execute sends a query built from the current variable values.
            get { return Api.Singletons.Evaluator.SubstituteVars(mQuery); }
            set { mQuery = value; }
        }

        public string Target
        {
            get { return mTarget; }
            set { mTarget = value; }
        }

        public string ParseCharacters
        {
            get { return mParseCharacters; }
            set { mParseCharacters = value; }
        }

        public string IndexToUseOneBased
        {
            get { return mIndexToUseOneBased; }
            set { mIndexToUseOneBased = value; }
        }

        public string LimitsMin
        {
            get { return mLimitsMin; }
            set { mLimitsMin = value; }
        }

        public string LimitsMax
        {
            get { return mLimitsMax; }
            set { mLimitsMax = value; }
        }

        public string LimitsType
        {
            get { return mLimitsType; }
            set { mLimitsType = value; }
        }

        public string PrecisionLevel
        {
            get { return mPrecisionLevel; }
            set { mPrecisionLevel = value; }
        }

        public string ViolationMessage
        {
            // Uses the same per-read substitution as Query, so the violation text reflects the
            // variables at the time of each failure.
            get { return Api.Singletons.Evaluator.SubstituteVars(mViolationMessage); }
            set { mViolationMessage = value; }
        }

        public string ViolationAction
        {
            get { return mViolationAction; }
            set { mViolationAction = value; }
        }

        /// <summary>
        /// int.Parse throws on empty or non-numeric text; until these are set, the interval and
        /// timeout are 0 and timeout use is false.
        /// </summary>
        public string AutoRetryIntervalInMilliSeconds
        {
            get { return mAutoRetryIntervalInMilliSeconds.ToString(); }
            set { mAutoRetryIntervalInMilliSeconds = int.Parse(value); }
        }

        public string AutoRetryUseTimeout
        {
            get { return mAutoRetryUseTimeout.ToString(); }
            set { mAutoRetryUseTimeout = bool.Parse(value); }
        }

        public string AutoRetryTimeoutInMilliSeconds
        {
            get { return mAutoRetryTimeoutInMilliSeconds.ToString(); }
            set { mAutoRetryTimeoutInMilliSeconds = int.Parse(value); }
        }

        #endregion

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            // The connection is looked up by Target and its underlying Sicl is converted to an
            // adapter. The method returns true whenever Execute finishes without throwing,
            // including after Ignore or a user stop.
            SiclWrapper sicl = Api.Singletons.IoManager.GetConnection(Target);
            var agSicl = ClassConverters.ToFwType(sicl.RealSicl);
            Execute(agSicl);
            return true;
        }

        public void Execute(IFwSiclAdapter io)
        {
            // The as-cast yields null when FwObject is not an AgtAppUtilClass.Sicl, and the next
            // overload reports that as an ArgumentException.
            Execute(io.FwObject as AgtAppUtilClass.Sicl);
        }

        public void Execute(AgtAppUtilClass.Sicl io)
        {
            if (io == null)
                throw new ArgumentException("Cannot execute UdaVerifyConditionStep...io is null");

            // The limits are parsed once, before the loop: LimitsType case-sensitively and
            // PrecisionLevel with int.Parse, so empty defaults throw here before any query is
            // sent.
            var compliance = new ComplianceLimitsAdapter(new ComplianceLimits())
                {
                    Min = LimitsMin,
                    Max = LimitsMax,
                    Type = (Framework.LimitsType)Enum.Parse(typeof(Framework.LimitsType), LimitsType),
                    PrecisionLevel = int.Parse(PrecisionLevel),
                };

            // This parse is case-sensitive, and an unset ViolationAction is empty text, which
            // throws.
            var policy = (ConditionViolationAction)Enum.Parse(typeof(ConditionViolationAction), ViolationAction);

            // The time stamp is taken once, so the auto-retry timeout covers all attempts together
            // rather than each one.
            mStartingTimeStamp = DateTime.Now;
            while (true)
            {
                var readback = io.Query(Query);
                double readbackAsValue;
                if (string.IsNullOrEmpty(ParseCharacters))
                {
                    // The invariant culture means the decimal separator is always '.', whatever
                    // the host's regional settings.
                    readbackAsValue = double.Parse(readback, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    // Converts the one-based index to zero-based, so an IndexToUseOneBased of "2"
                    // is passed on as 1.
                    var parseIndex = int.Parse(IndexToUseOneBased) - 1;
                    readbackAsValue = double.Parse(Utils.GetParsedValue(readback, ParseCharacters, parseIndex, Query), System.Globalization.CultureInfo.InvariantCulture);
                }

                InstrumentConditionInfo conditionInfo;

                // A reading equal to the host profile's NaN value fails the check with a fixed
                // message instead of going through the limit check.
                if (readbackAsValue == HostPlatformModel.CurrentProfile.NaN)
                {
                    conditionInfo = new InstrumentConditionInfo(false, double.NegativeInfinity, "Invalid value received from instrument");
                }
                else
                {
                    conditionInfo = Utils.CheckInstrumentCondition(compliance, readbackAsValue);
                }

                // Meeting the condition ends the loop and, with it, the step.
                if (conditionInfo.ConditionMet)
                    break;

                // The reason from the check is placed after the user's violation text, separated
                // by a blank line.
                var message = ViolationMessage + "\n\n"
                    + conditionInfo.Message;

                switch (policy)
                {
                    case ConditionViolationAction.Abort:
                        throw new AbortRunException(message, null);

                    case ConditionViolationAction.Fail:
                        throw new InvalidConfigurationException(message);

                    case ConditionViolationAction.Retry:

                        // The timeout is checked before sleeping, so the step fails rather than
                        // start a pause that would run past the timeout. For example, with a 5000
                        // ms timeout, a 1000 ms interval and 4200 ms elapsed, 800 ms remain; that
                        // is not more than the interval, so the step throws.
                        if (mAutoRetryTimedOut())
                            throw new InvalidConfigurationException(message);

                        Api.Singletons.RunManager.Sleep(mAutoRetryIntervalInMilliSeconds);

                        // A user stop during the pause ends the step without an exception.
                        if (Api.Singletons.RunManager.UserStopped)
                            return;

                        // This break leaves only the switch, and the while loop then queries
                        // again.
                        break;

                    case ConditionViolationAction.PromptWithAbortRetryIgnore:
                    case ConditionViolationAction.PromptWithRetryCancel:

                        // Abort or Cancel stops the test with UserCancelledTestException, Ignore
                        // accepts the failed reading and ends the step, and Retry goes round the
                        // loop for another query.
                        var result = mPromptRetry(policy, message);
                        if (result == DialogResult.Abort || result == DialogResult.Cancel)
                        {
                            throw new UserCancelledTestException();
                        }
                        if (result == DialogResult.Ignore)
                        {
                            return;
                        }
                        break;

                    default:
                        // Reached only for a parsed ConditionViolationAction that has no case
                        // here.
                        throw new InvalidEnumArgumentException("violationAction");
                }
            }
        }

        private DateTime mStartingTimeStamp;

        private int mAutoRetryIntervalInMilliSeconds;
        private int mAutoRetryTimeoutInMilliSeconds;
        private bool mAutoRetryUseTimeout;

        /// <summary>
        /// Without timeout use, Retry never times out and repeats until the condition holds or the
        /// user stops. With it, the method returns true once the remaining time is no longer
        /// greater than one retry interval.
        /// </summary>
        private bool mAutoRetryTimedOut()
        {
            if (!mAutoRetryUseTimeout)
                return false;
            var elapsedTime = DateTime.Now - mStartingTimeStamp;
            var timeLeftMilliseconds = mAutoRetryTimeoutInMilliSeconds - elapsedTime.TotalMilliseconds;
            return timeLeftMilliseconds <= mAutoRetryIntervalInMilliSeconds;
        }

        /// <summary>
        /// Because these default to empty text, the parse calls in Execute throw if the matching
        /// property was never set.
        /// </summary>
        private string mIndexToUseOneBased = string.Empty;
        private string mLimitsMax = string.Empty;
        private string mLimitsMin = string.Empty;
        private string mLimitsType = string.Empty;

        private string mParseCharacters = string.Empty;

        private string mPrecisionLevel = string.Empty;
        private string mQuery = string.Empty;

        private string mTarget = string.Empty;
        private string mViolationAction = string.Empty;
        private string mViolationMessage = string.Empty;
    }
}
