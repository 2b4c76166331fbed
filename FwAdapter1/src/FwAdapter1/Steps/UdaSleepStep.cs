namespace Agilent.N5467A.FwAdapter1.Steps
{
    using System;
    using System.Globalization;

    using Agilent.N5467A.FrameworkApi;
    using Agilent.N5467A.GeneratedAppCore;

    using TestStepLib.Steps;
    using Framework = Agilent.N5467A.FrameworkApi.Framework;

    /// <summary>
    /// Test step that sleeps for an evaluated duration.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UdaSleepStep : SleepStep, IUdaSleepStep
    {
        #region Fields

        /// <summary>
        /// The math model used to evaluate the duration expression
        /// </summary>
        private IMathModel mMathModel;

        /// <summary>
        /// The duration expression
        /// </summary>
        private string mDuration;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UdaSleepStep"/> class.
        /// </summary>
        public UdaSleepStep()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UdaSleepStep"/> class.
        /// </summary>
        /// <param name="xmlImplementation">
        /// The XML implementation to restore the properties from.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Thrown when <paramref name="xmlImplementation"/> is null.
        /// </exception>
        public UdaSleepStep(System.Xml.XPath.IXPathNavigable xmlImplementation)
        {
            if (xmlImplementation == null)
            {
                throw new ArgumentException("While restoring a UdaSleepStep, encountered a null xmlImplementation.");
            }

            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the duration; the getter returns the evaluated whole-number value.
        /// </summary>
        public string Duration
        {
            get
            {
                // The duration is evaluated on every read: math library calls are expanded, then
                // the evaluator runs. mMathModel must already be set by ImplementPerformStep or
                // Execute.
                var expanded = mMathModel.Execute(mDuration, Framework.Api.Singletons.Evaluator);
                var evaluated = Framework.Api.Singletons.Evaluator.Evaluate(expanded);
                // The int cast truncates toward zero, so 2.9 gives "2" and -1.5 gives "-1".
                // Invariant culture keeps the text free of locale formatting.
                var text = ((int)evaluated).ToString(CultureInfo.InvariantCulture);
                return text.Trim().TrimStart('+');
            }

            set
            {
                mDuration = value;
            }
        }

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
            // A run always uses the main model's executor. Execute lets a caller supply a
            // different one.
            mMathModel = MainModel.MathLibraryExecutor;
            mExecute();
            return true;
        }

        /// <summary>
        /// Executes the step with the given math model.
        /// </summary>
        /// <param name="functionExecutor">
        /// The math model used to evaluate the duration.
        /// </param>
        /// <returns>
        /// The step descriptor after execution.
        /// </returns>
        public string Execute(IMathModel functionExecutor)
        {
            // The supplied model stays in mMathModel and is used by later reads of Duration.
            mMathModel = functionExecutor;
            return mExecute();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the evaluated duration as the step descriptor and sleeps.
        /// </summary>
        /// <returns>
        /// The step descriptor.
        /// </returns>
        private string mExecute()
        {
            // The base sleep takes no arguments, so StepDescriptor must hold the evaluated
            // duration before it runs.
            StepDescriptor = Duration;
            base.ImplementPerformStep();
            // Returns the evaluated text, for example "2" for an expression that evaluates to 2.5.
            return StepDescriptor;
        }

        #endregion
    }
}
