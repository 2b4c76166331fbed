/*
 * Declares the contract through which the app reaches the framework: one IFwAdapter groups
 * constants, static helpers, long-lived singletons and factory methods, each behind its own
 * interface, and adds the step namespace. Api holds a single IFwAdapter and forwards through it,
 * so a call runs from the adapter to a group to a member, with nothing cached along the way.
 * Factory methods return only interfaces from this namespace, so callers get framework objects
 * without naming the framework's own classes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.FrameworkApi
{
    /// <summary>
    /// The adapter through which UDA-built apps and add-ins reach the framework.
    /// </summary>
    public interface IFwAdapter
    {
        IFwConstants Constants { get; }

        IFwStaticMethods StaticMethods { get; }

        /// <summary>
        /// Api.Singletons reads this property anew on each access, so replacing the adapter changes
        /// what every later singleton lookup returns.
        /// </summary>
        IFwSingletons Singletons { get; }

        IFwFactoryMethods FactoryMethods { get; }

        /// <summary>
        /// The namespace of the UDA step classes, used to build steps from their XML.
        /// </summary>
        string UdaStepNamespace { get; }
    }

    public interface IFwConstants
    {
        double Mega { get; }

        int UdaConsoleApplicationStepTimeoutGranularity { get; }
    }

    public interface IFwSingletons
    {
        IFwIoManager IoManager { get; }

        IFwRunManager RunManager { get; }

        IFwSettings Settings { get; }

        IFwEvaluator Evaluator { get; }

        IFwConfig Config { get; }

        IFwAppInfo AppInfo { get; }

        IFwHardwareProfile HardwareProfile { get; }
    }

    public interface IFwStaticMethods
    {
        string TrimStart(string text, string prefix);

        string TrimEnd(string text, string suffix);

        string MessageTypeToString(EMsgType msgType);

        MessageBoxIcon MessageTypeToIcon(EMsgType msgType);

        List<string> ReadFileIntoList(string fullPath);

        void Tell(string message, EMsgType msgType);

        DialogResult Ask(string message, string caption, MessageBoxButtons mbb, MessageBoxDefaultButton mbdb);

        /// <summary>
        /// Takes the plain-data MessageEventArgsWrapper, which implements
        /// IFwMessageEventArgsAdapter; the overload above takes message, caption, buttons and
        /// default button as separate arguments instead.
        /// </summary>
        DialogResult Ask(MessageEventArgsWrapper argsWrapper);

        string AskForData(AskForDataArgsWrapper argsWrapper);

        /// <summary>
        /// AskForData, AskForDouble and AskForLong share the same argument type and differ only in
        /// the type they return.
        /// </summary>
        double AskForDouble(AskForDataArgsWrapper argsWrapper);

        long AskForLong(AskForDataArgsWrapper argsWrapper);

        List<string> ParseMessageBoxButtonNames(string messageBoxButtons);

        string FormatSci(double num, int NumSigFigs);

        /// <summary>
        /// Returns the root of a tree that is walked through IFwNode.ChildCount and its indexer;
        /// nodes that are IFwSymbolNode or IFwFxNode carry more data.
        /// </summary>
        IFwNode Parse(string expression, bool forUda);

        void SetUserMsgUdaFlag();

        void CheckHandleOrphanedConsoleApps(string logFilePath);

        void UdaConsoleAppStepOnAppStartup();

        void UdaConsoleAppStepOnAppExit();

        string MakeLimitSummary(LimitsType type, string min, string max);

        string FormatCsv(object[] parms);

        void WriteToLog(string message);

        double RoundToDouble(double value, int roundToPlace);
    }

    public interface IFwFactoryMethods
    {
        IFwTellArgsAdapter MakeTellArgsAdapter();

        /// <summary>
        /// IFwUserResponsePairAdapter exposes both values read-only, so the pair is fixed once
        /// made.
        /// </summary>
        IFwUserResponsePairAdapter MakeUserResponsePairAdapter(DialogResult dr, string data);

        IFwAskForDataArgsAdapter MakeAskForDataArgsAdapter();

        IFwMessageEventArgsAdapter MakeMessageEventArgsAdapter();

        IFwUserMsgDlgAdapter MakeUserMsgDlgAdapter();

        IFwDataInputDlgAdapter MakeDataInputDlgAdapter();

        IUdaPauseStep MakeUdaPauseStep();

        IUdaDefaultSetupStep MakeUdaDefaultSetupStep();

        IUdaGetScpiErrorStep MakeUdaGetScpiErrorStep();

        IUdaQueryStep MakeUdaQueryStep();

        IUdaAbortStep MakeUdaAbortStep();

        IUdaCommandFileStep MakeUdaCommandFileStep();

        IUdaTransferFileStep MakeUdaTransferFileStep();

        IUdaCommandStep MakeUdaCommandStep();

        IUdaHtmlTableStep MakeUdaHtmlTableStep();

        IUdaLoadFileStep MakeUdaLoadFileStep();

        IUdaConsoleApplicationStep MakeUdaConsoleApplicationStep();

        IUdaExternalApplicationStep MakeUdaExternalApplicationStep();

        IUdaFinalResultStep MakeUdaFinalResultStep();

        IUdaReportStep MakeUdaReportStep();

        IUdaSetVariableStep MakeUdaSetVariableStep();

        IUdaLowLevelApiCommandStep MakeUdaLowLevelApiCommandStep();

        IUdaSleepStep MakeUdaSleepStep();

        IUdaUserMessageStep MakeUdaUserMessageStep();

        IUdaWriteFileStep MakeUdaWriteFileStep();

        IUdaVerifyConditionStep MakeUdaVerifyConditionStep();

        IFwSiclDeviceAdapter MakeSiclDeviceAdapter();

        /// <summary>
        /// Wraps a device adapter, such as one from MakeSiclDeviceAdapter, so that one is made
        /// before this call; the result is the IFwSiclAdapter type that SiclWrapper holds and step
        /// Execute methods take.
        /// </summary>
        IFwSiclAdapter MakeSiclAdapter(IFwSiclDeviceAdapter fwSiclDeviceAdapter);

        IFwChoiceAdapter MakeChoiceAdapter();

        IFwOneOfNComboAdapter MakeOneOfNComboAdapter();
    }
}
