/*
 * Declares the settings and Execute methods of each UDA step type, one interface per step, handed
 * out by IFwFactoryMethods. Settings are mostly strings, even for timeouts and flags; only the
 * query and use-value steps hold TimeoutInMilliseconds as long. Steps that talk to an instrument
 * take the connection as an IFwSiclAdapter argument, such as the RealSicl of a SiclWrapper from
 * IFwIoManager, so the caller chooses it. IUdaLoadFileStep builds on IUdaCommandStep, and the
 * set-variable and write-file steps build on IUdaUseValueStep.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Agilent.N5467A.GeneratedAppCore;

namespace Agilent.N5467A.FrameworkApi
{
    // One interface per UDA step class: the public members the step class itself declares.
    // Members whose signatures carry framework types stay on the class only.

    public interface IUdaAbortStep
    {
        bool AbortRun { get; set; }

        string Message { get; set; }
    }

    /// <summary>
    /// Execute receives the connection as an argument next to the Instrument name setting, and
    /// returns nothing, unlike the query and error steps, which return a string.
    /// </summary>
    public interface IUdaCommandStep
    {
        string IgnoreLeaveError { get; set; }

        string WaitForOperationComplete { get; set; }

        string Command { get; set; }

        string Instrument { get; set; }

        string TimeoutInMilliseconds { get; set; }

        void Execute(IFwSiclAdapter siclAdapter);
    }

    public interface IUdaCommandFileStep
    {
        string FileName { get; set; }

        string Instrument { get; set; }

        string TimeoutInMilliseconds { get; set; }
    }

    /// <summary>
    /// Execute takes a full application path and a Process from the caller, while
    /// ApplicationRelativePath is a separate setting; the result is a string.
    /// </summary>
    public interface IUdaConsoleApplicationStep
    {
        string ApplicationRelativePath { get; set; }

        string SuccessText { get; set; }

        string TimeoutInMilliseconds { get; set; }

        string FailureText { get; set; }

        string Command { get; set; }

        string ConsoleAppLogPath { get; set; }

        string Args { get; set; }

        string SleepInMilliSeconds { get; set; }

        string GeneratedProductType { get; set; }

        string Execute(string applicationFullPath, Process echoConsoleProcess);
    }

    public interface IUdaDefaultSetupStep
    {
        void Execute(IFwSiclAdapter siclAdapter);
    }

    /// <summary>
    /// Execute takes no arguments, so the step's input comes from its settings, which must be set
    /// before the call.
    /// </summary>
    public interface IUdaExternalApplicationStep
    {
        string Args { get; set; }

        string ExecuteFullPath { get; set; }

        string OutputFullPath { get; set; }

        string UseTimeout { get; set; }

        string TimeoutInMilliseconds { get; set; }

        string WorkingDirectory { get; set; }

        string GeneratedProductType { get; set; }

        string ScriptFileName { get; set; }

        string DirectoryChar { get; set; }

        string Execute();
    }

    /// <summary>
    /// Declares only settings and no Execute.
    /// </summary>
    public interface IUdaFinalResultStep
    {
        string Label { get; set; }

        string ReportText { get; set; }

        string ReportValue { get; set; }

        string FormatNumericResult { get; set; }

        string IncludeImage { get; set; }

        string ImageSizeParm { get; set; }

        string Precision { get; set; }

        string UnitsText { get; set; }
    }

    public interface IUdaGetScpiErrorStep
    {
        string Instrument { get; set; }

        string VariableName { get; set; }

        string Execute(IFwSiclAdapter ioAdapter);
    }

    public interface IUdaHtmlTableStep
    {
        string SourceFullPath { get; set; }

        string ColumnDivider { get; set; }

        string Execute();
    }

    /// <summary>
    /// Extends IUdaCommandStep, so a load-file step also carries Command, Instrument and
    /// Execute(IFwSiclAdapter), and code typed for a command step accepts it.
    /// </summary>
    public interface IUdaLoadFileStep : IUdaCommandStep
    {
        string FileType { get; set; }

        string DebugPath { get; set; }

        string ScpiPrefix { get; set; }

        string SourceFullPath { get; set; }

        string TransferSuffix { get; set; }
    }

    /// <summary>
    /// CommandLine is settable while Command and IsConnectionChangeCommand are read-only. The
    /// References and Change members come in pairs, testing for a name and renaming it from
    /// currentName to newName, for configs, connections and internal variables.
    /// </summary>
    public interface IUdaLowLevelApiCommandStep
    {
        string CommandLine { get; set; }

        bool IsConnectionChangeCommand { get; }

        string Command { get; }

        string Execute();

        string Validate();

        bool ReferencesConfig(string variableName);

        void ChangeConfigReference(string currentName, string newName);

        bool ReferencesConnection(string connectionName);

        void ChangeConnectionReference(string currentName, string newName);

        bool ReferencesInternalVariable(string variableName);

        void ChangeInternalVariable(string currentName, string newName);

        string GetParameter(int parmNum);
    }

    /// <summary>
    /// Declares no members, so code holding only this interface can just pass the step on.
    /// </summary>
    public interface IUdaPauseStep
    {
    }

    public interface IUdaQueryStep
    {
        string Instrument { get; set; }

        string Query { get; set; }

        long TimeoutInMilliseconds { get; set; }

        string ReservedVariableName { get; set; }

        string Execute(IFwSiclAdapter ioAdapter);
    }

    public interface IUdaReportStep
    {
        string Label { get; set; }

        string ReportText { get; set; }

        string ParseCharacters { get; set; }

        string IndexToUseOneBased { get; set; }

        string ReportValue { get; set; }

        string FormatNumericResult { get; set; }

        string Precision { get; set; }

        string IncludeImage { get; set; }

        string ImageSizeParm { get; set; }

        string UnitsText { get; set; }
    }

    /// <summary>
    /// The Execute overloads differ by what the caller supplies: nothing, a connection, or the
    /// IMathModel and IStringModel from GeneratedAppCore; DoExecute takes a scalar string, a double
    /// array and a string array directly, and all of them return a string.
    /// </summary>
    public interface IUdaUseValueStep
    {
        string IndexToUseOneBased { get; set; }

        string Interaction { get; set; }

        string InteractionType { get; set; }

        string ParseCharacters { get; set; }

        string Target { get; set; }

        long TimeoutInMilliseconds { get; set; }

        string UseAllParsedValues { get; set; }

        string DoExecute(string debugRunMessage, string scalarResult, double[] doubleDoubleArrayResult, string[] stringArrayResult);

        string Execute();

        string Execute(IFwSiclAdapter io);

        string Execute(IMathModel mathModel, IStringModel stringModel);
    }

    /// <summary>
    /// Adds the variable's name and type; ValueIsNumeric is a bool while VariableType is a string.
    /// </summary>
    public interface IUdaSetVariableStep : IUdaUseValueStep
    {
        string VariableName { get; set; }

        bool ValueIsNumeric { get; set; }

        string VariableType { get; set; }
    }

    /// <summary>
    /// Duration is a string; Execute takes an IMathModel, passed as functionExecutor.
    /// </summary>
    public interface IUdaSleepStep
    {
        string Duration { get; set; }

        string Execute(IMathModel functionExecutor);
    }

    public interface IUdaTransferFileStep
    {
        string Instrument { get; set; }

        string Scpi { get; set; }

        string Direction { get; set; }

        string SourceFullPath { get; set; }

        string DestinationFullPath { get; set; }

        string TimeoutInMilliseconds { get; set; }

        void Execute(IFwSiclAdapter io);
    }

    /// <summary>
    /// All settings are strings except AskForDataBrowseEnabled; Execute takes the combo adapter,
    /// and HandleAskForData also takes the substituted message, the data and a parent window.
    /// </summary>
    public interface IUdaUserMessageStep
    {
        string Ask { get; set; }

        string AskForData { get; set; }

        string AskForDataSuppressionValue { get; set; }

        string AskForDataSuppressionValueEnabled { get; set; }

        string AskVariableName { get; set; }

        string AskForDataVariableName { get; set; }

        string AskForDataVariableType { get; set; }

        string AskSuppressionResponse { get; set; }

        string Buttons { get; set; }

        string DataValidation { get; set; }

        string DefaultButtonName { get; set; }

        string MessageType { get; set; }

        string Message { get; set; }

        bool AskForDataBrowseEnabled { get; set; }

        string AskForDataBrowseFileType { get; set; }

        string Execute(IFwOneOfNComboAdapter config);

        string HandleAskForData(string substitutedMessage, string data, IFwOneOfNComboAdapter askForDataConfig, IWin32Window parent);
    }

    /// <summary>
    /// LimitsType here is a string, not the LimitsType enum; Execute returns nothing, unlike the
    /// query step.
    /// </summary>
    public interface IUdaVerifyConditionStep
    {
        string Query { get; set; }

        string Target { get; set; }

        string ParseCharacters { get; set; }

        string IndexToUseOneBased { get; set; }

        string LimitsMin { get; set; }

        string LimitsMax { get; set; }

        string LimitsType { get; set; }

        string PrecisionLevel { get; set; }

        string ViolationMessage { get; set; }

        string ViolationAction { get; set; }

        string AutoRetryIntervalInMilliSeconds { get; set; }

        string AutoRetryUseTimeout { get; set; }

        string AutoRetryTimeoutInMilliSeconds { get; set; }

        void Execute(IFwSiclAdapter io);
    }

    /// <summary>
    /// Adds an output path and a write mode to the use-value settings and Execute overloads.
    /// </summary>
    public interface IUdaWriteFileStep : IUdaUseValueStep
    {
        string OutputFullPath { get; set; }

        string WriteMode { get; set; }
    }
}
