namespace Agilent.N5467A.FrameworkApi.Framework
{
    /// <summary>
    /// MessageTypeToString and MessageTypeToIcon map these to caption text and message-box icons.
    /// </summary>
    public enum EMsgType
    {
        Info,
        Warning,
        Error,
        KeyLog,
        Prompt
    }

    public enum ConnectionType
    {
        /// <summary>
        /// Unknown is the zero value, so an unset ConnectionMethod reads as Unknown.
        /// </summary>
        Unknown,
        Gpib
    }

    public enum FxType
    {
        Function,
        OutputData,
        InputNormal,
        InputInverted,
        Content
    }

    /// <summary>
    /// MakeLimitSummary takes one of these together with both bounds as text.
    /// </summary>
    public enum LimitsType
    {
        None,
        Equal,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        Range
    }

    /// <summary>
    /// Read: from the instrument to the app. Write: from the app to the instrument.
    /// </summary>
    public enum FileTransferDirection
    {
        Read,
        Write
    }

    public enum AskForDataValidation
    {
        Numbers,
        Integer
    }
}
