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
            var wrappedInstance = new TellArgs();
            var udaInstance = new TellArgsAdapter(wrappedInstance);

            return udaInstance;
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
            var wrappedInstance = new UserMsg.UserResponsePair(dr, data);
            var udaInstance = new UserResponsePairAdapter(wrappedInstance);

            return udaInstance;
        }

        /// <summary>
        /// The make ask for data args adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwAskForDataArgsAdapter"/>.
        /// </returns>
        public IFwAskForDataArgsAdapter MakeAskForDataArgsAdapter()
        {
            var wrappedInstance = new AskForDataArgs();
            var udaInstance = new AskForDataArgsAdapter(wrappedInstance);

            return udaInstance;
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
            var udaInstance = new MessageEventArgsAdapter(wrappedInstance);

            return udaInstance;
        }

        /// <summary>
        /// The make user msg dlg adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwUserMsgDlgAdapter"/>.
        /// </returns>
        public IFwUserMsgDlgAdapter MakeUserMsgDlgAdapter()
        {
            var wrappedInstance = new UserMsgDlg();
            var udaInstance = new UserMsgDlgAdapter(wrappedInstance);

            return udaInstance;
        }

        /// <summary>
        /// The make data input dlg adapter.
        /// </summary>
        /// <returns>
        /// The <see cref="IFwDataInputDlgAdapter"/>.
        /// </returns>
        public IFwDataInputDlgAdapter MakeDataInputDlgAdapter()
        {
            var wrappedInstance = new DataInputDlg();
            var udaInstance = new DataInputDlgAdapter(wrappedInstance);

            return udaInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaPauseStep MakeUdaPauseStep()
        {
            var wrappedInstance = new UdaPauseStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaDefaultSetupStep MakeUdaDefaultSetupStep()
        {
            var wrappedInstance = new UdaDefaultSetupStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaGetScpiErrorStep MakeUdaGetScpiErrorStep()
        {
            var wrappedInstance = new UdaGetScpiErrorStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaQueryStep MakeUdaQueryStep()
        {
            var wrappedInstance = new UdaQueryStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaAbortStep MakeUdaAbortStep()
        {
            var wrappedInstance = new UdaAbortStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaCommandFileStep MakeUdaCommandFileStep()
        {
            var wrappedInstance = new UdaCommandFileStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaTransferFileStep MakeUdaTransferFileStep()
        {
            var wrappedInstance = new UdaTransferFileStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaCommandStep MakeUdaCommandStep()
        {
            var wrappedInstance = new UdaCommandStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaHtmlTableStep MakeUdaHtmlTableStep()
        {
            var wrappedInstance = new UdaHtmlTableStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaLoadFileStep MakeUdaLoadFileStep()
        {
            var wrappedInstance = new UdaLoadFileStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaConsoleApplicationStep MakeUdaConsoleApplicationStep()
        {
            var wrappedInstance = new UdaConsoleApplicationStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaExternalApplicationStep MakeUdaExternalApplicationStep()
        {
            var wrappedInstance = new UdaExternalApplicationStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaFinalResultStep MakeUdaFinalResultStep()
        {
            var wrappedInstance = new UdaFinalResultStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaReportStep MakeUdaReportStep()
        {
            var wrappedInstance = new UdaReportStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaSetVariableStep MakeUdaSetVariableStep()
        {
            var wrappedInstance = new UdaSetVariableStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaLowLevelApiCommandStep MakeUdaLowLevelApiCommandStep()
        {
            var wrappedInstance = new UdaLowLevelApiCommandStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaSleepStep MakeUdaSleepStep()
        {
            var wrappedInstance = new UdaSleepStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaUserMessageStep MakeUdaUserMessageStep()
        {
            var wrappedInstance = new UdaUserMessageStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaWriteFileStep MakeUdaWriteFileStep()
        {
            var wrappedInstance = new UdaWriteFileStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API step object.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IUdaVerifyConditionStep MakeUdaVerifyConditionStep()
        {
            var wrappedInstance = new UdaVerifyConditionStep();
            return wrappedInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API class.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IFwSiclDeviceAdapter MakeSiclDeviceAdapter()
        {
            var wrappedInstance = new SiclDevice();
            var srmInstance = new SiclDeviceAdapter(wrappedInstance);

            return srmInstance;
        }

        /// <summary>
        /// Makes the sicl adapter.
        /// </summary>
        /// <param name="fwSiclDeviceAdapter">The fw sicl device adapter.</param>
        public IFwSiclAdapter MakeSiclAdapter(IFwSiclDeviceAdapter fwSiclDeviceAdapter)
        {
            var wrappedInstance = Sicl.Create(fwSiclDeviceAdapter.ToFwType());
            var srmInstance = new SiclAdapter(wrappedInstance);
            return srmInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API class.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IFwChoiceAdapter MakeChoiceAdapter()
        {
            var wrappedInstance = new Choice();
            var srmInstance = new ChoiceAdapter(wrappedInstance);
            return srmInstance;
        }

        /// <summary>
        /// Makes an instance of the wrapper/adapter class around a framework API class.
        /// This way, calling code gets a safe pre-release API instance that is compatible with its binding references.
        /// </summary>
        /// <returns>The instance on which to call actual API object methods and properties. </returns>
        public IFwOneOfNComboAdapter MakeOneOfNComboAdapter()
        {
            var wrappedInstance = new OneOfNCombo();
            var srmInstance = new OneOfNComboAdapter(wrappedInstance);
            return srmInstance;
        }
        #endregion
    }
}
