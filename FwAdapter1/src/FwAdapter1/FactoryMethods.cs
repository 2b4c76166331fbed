namespace Agilent.N5467A.FwAdapter1
{
    using System;

    using Agilent.N5467A.FrameworkApi;
    using Agilent.N5467A.FwAdapter1.Classes;
    using Agilent.N5467A.FwAdapter1.Steps;
    using Agilent.Infiniium.AppFW.Basics;
    using Agilent.Infiniium.AppFW.Remote;
    using AgtAppUtilClass;

    using TestStepLib;

    /// <summary>
    /// The factory methods.
    /// </summary>
    [Serializable]
    public class FactoryMethods : IFwFactoryMethods
    {
        #region Public Methods and Operators

        /// <summary>
        /// The make tell args adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwTellArgsAdapter"/>.
        /// </returns>
        public IFwTellArgsAdapter MakeTellArgsAdapter()
        {
            // Each Make*Adapter call creates a new framework object that only the returned adapter
            // references.
            var wrappedInstance = new TellArgs();
            return new TellArgsAdapter(wrappedInstance);
        }

        /// <summary>
        /// The make user response pair adapter.
        /// </summary>
        /// <param name="dr">
        /// The dr.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <returns>
        /// The <see cref="IFwUserResponsePairAdapter"/>.
        /// </returns>
        public IFwUserResponsePairAdapter MakeUserResponsePairAdapter(System.Windows.Forms.DialogResult dr, string data)
        {
            // dr and data go to the UserResponsePair constructor unchanged.
            var wrappedInstance = new UserMsg.UserResponsePair(dr, data);
            return new UserResponsePairAdapter(wrappedInstance);
        }

        /// <summary>
        /// The make ask for data args adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwAskForDataArgsAdapter"/>.
        /// </returns>
        public IFwAskForDataArgsAdapter MakeAskForDataArgsAdapter()
        {
            // The new args start with AskForDataArgs defaults. Its Browse members still depend on
            // the host FSL.
            var wrappedInstance = new AskForDataArgs();
            return new AskForDataArgsAdapter(wrappedInstance);
        }

        /// <summary>
        /// The make message event args adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwMessageEventArgsAdapter"/>.
        /// </returns>
        public IFwMessageEventArgsAdapter MakeMessageEventArgsAdapter()
        {
            var wrappedInstance = new MessageEventArgs();
            return new MessageEventArgsAdapter(wrappedInstance);
        }

        /// <summary>
        /// The make user msg dlg adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwUserMsgDlgAdapter"/>.
        /// </returns>
        public IFwUserMsgDlgAdapter MakeUserMsgDlgAdapter()
        {
            // The caller owns the new dialog and releases it by disposing the adapter.
            var wrappedInstance = new UserMsgDlg();
            return new UserMsgDlgAdapter(wrappedInstance);
        }

        /// <summary>
        /// The make data input dlg adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwDataInputDlgAdapter"/>.
        /// </returns>
        public IFwDataInputDlgAdapter MakeDataInputDlgAdapter()
        {
            // The caller owns the new dialog and releases it by disposing the adapter.
            var wrappedInstance = new DataInputDlg();
            return new DataInputDlgAdapter(wrappedInstance);
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaPauseStep MakeUdaPauseStep()
        {
            // Each call returns a new, unconfigured step. No step instance is shared between
            // callers.
            return new UdaPauseStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaDefaultSetupStep MakeUdaDefaultSetupStep()
        {
            return new UdaDefaultSetupStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaGetScpiErrorStep MakeUdaGetScpiErrorStep()
        {
            return new UdaGetScpiErrorStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaQueryStep MakeUdaQueryStep()
        {
            // Each call returns a new, unconfigured step.
            return new UdaQueryStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaAbortStep MakeUdaAbortStep()
        {
            return new UdaAbortStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaCommandFileStep MakeUdaCommandFileStep()
        {
            return new UdaCommandFileStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaTransferFileStep MakeUdaTransferFileStep()
        {
            return new UdaTransferFileStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaCommandStep MakeUdaCommandStep()
        {
            return new UdaCommandStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaHtmlTableStep MakeUdaHtmlTableStep()
        {
            return new UdaHtmlTableStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaLoadFileStep MakeUdaLoadFileStep()
        {
            return new UdaLoadFileStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaConsoleApplicationStep MakeUdaConsoleApplicationStep()
        {
            // Each call returns a new, unconfigured step.
            return new UdaConsoleApplicationStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaExternalApplicationStep MakeUdaExternalApplicationStep()
        {
            return new UdaExternalApplicationStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaFinalResultStep MakeUdaFinalResultStep()
        {
            return new UdaFinalResultStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaReportStep MakeUdaReportStep()
        {
            return new UdaReportStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaSetVariableStep MakeUdaSetVariableStep()
        {
            return new UdaSetVariableStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaLowLevelApiCommandStep MakeUdaLowLevelApiCommandStep()
        {
            // Each call returns a new, unconfigured step.
            return new UdaLowLevelApiCommandStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaSleepStep MakeUdaSleepStep()
        {
            return new UdaSleepStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaUserMessageStep MakeUdaUserMessageStep()
        {
            return new UdaUserMessageStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaWriteFileStep MakeUdaWriteFileStep()
        {
            return new UdaWriteFileStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaVerifyConditionStep MakeUdaVerifyConditionStep()
        {
            // Each call returns a new, unconfigured step.
            return new UdaVerifyConditionStep();
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API class.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IFwSiclDeviceAdapter MakeSiclDeviceAdapter()
        {
            var wrappedInstance = new SiclDevice();
            // The device starts with SiclDevice defaults. Set its fields before passing it to
            // MakeSiclAdapter, which copies them at that moment.
            return new SiclDeviceAdapter(wrappedInstance);
        }

        /// <summary>
        /// Makes the sicl adapter.
        /// </summary>
        /// <param name="fwSiclDeviceAdapter">The fw sicl device adapter.</param>
        public IFwSiclAdapter MakeSiclAdapter(IFwSiclDeviceAdapter fwSiclDeviceAdapter)
        {
            // The device adapter's settings are copied into a new SiclDevice first, so later
            // changes to fwSiclDeviceAdapter do not affect this connection. A null argument
            // throws.
            var wrappedInstance = Sicl.Create(fwSiclDeviceAdapter.ToFwType());
            return new SiclAdapter(wrappedInstance);
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API class.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IFwChoiceAdapter MakeChoiceAdapter()
        {
            var wrappedInstance = new Choice();
            // Each call wraps a new Choice. ToFwType on a combo copies Name and Value, not this
            // object.
            return new ChoiceAdapter(wrappedInstance);
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API class.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IFwOneOfNComboAdapter MakeOneOfNComboAdapter()
        {
            var wrappedInstance = new OneOfNCombo();
            // The combo starts with OneOfNCombo defaults. Its Choices getter reads the framework
            // array directly.
            return new OneOfNComboAdapter(wrappedInstance);
        }
        #endregion
    }
}
