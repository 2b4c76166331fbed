namespace Agilent.N5467A.GeneratedAppCore
{
    /// <summary>
    /// Where a step keeps a value: a config variable (Uda, ConfigChoice), a setting (InternalString,
    /// InternalReservedUdaNumber, String, File) or an evaluator variable (Double).
    /// </summary>
    public enum VariableType
    {
        Uda,
        InternalString,
        InternalReservedUdaNumber,
        ConfigChoice,
        Double,
        String,
        File
    }

    public enum ConditionViolationAction
    {
        Abort,
        Fail,
        Retry,
        PromptWithAbortRetryIgnore,
        PromptWithRetryCancel
    }

    /// <summary>
    /// These member names are the text that UdaWriteFileStep.WriteMode reads and writes, so
    /// renaming a member breaks the step's stored mode.
    /// </summary>
    public enum WriteFileMode
    {
        OverwriteFile,
        AppendOnNewLine,
        AppendOnCurrentLine
    }
}
