/*
 * Declares the shapes of framework objects passed across the adapter: expression-tree nodes,
 * choice lists, dialogs and their arguments, instrument connections and limits. Plain-data classes
 * such as MessageEventArgsWrapper and AskForDataArgsWrapper implement the argument interfaces, and
 * SiclWrapper carries an IFwSiclAdapter.
 */
using System;
using System.Windows.Forms;
using Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.FrameworkApi
{
    /// <summary>
    /// Callers test a node against IFwSymbolNode or IFwFxNode to read more than its children.
    /// </summary>
    public interface IFwNode
    {
        int ChildCount { get; }

        IFwNode this[int i] { get; }
    }

    public interface IFwSymbolNode : IFwNode
    {
        string Symbol { get; }
    }

    public interface IFwFxNode : IFwNode
    {
        FxType Fx { get; }

        string Name { get; }
    }

    public interface IFwChoiceAdapter
    {
        string Name { get; set; }

        string Value { get; set; }
    }

    /// <summary>
    /// IUdaUserMessageStep.Execute and HandleAskForData take this adapter; Choices holds name and
    /// value pairs as IFwChoiceAdapter.
    /// </summary>
    public interface IFwOneOfNComboAdapter
    {
        object FwObject { get; }

        string LabelString { get; set; }

        IFwChoiceAdapter[] Choices { get; set; }

        bool CanEdit { get; set; }
    }

    /// <summary>
    /// Extends IDisposable, as does IFwDataInputDlgAdapter, so whoever makes one owns it and should
    /// dispose it after ShowDialog, for example with a using block.
    /// </summary>
    public interface IFwUserMsgDlgAdapter : IDisposable
    {
        Form Owner { get; set; }

        /// <summary>
        /// MessageEventArgsWrapper implements this argument type, so a filled wrapper can be set
        /// here.
        /// </summary>
        IFwMessageEventArgsAdapter Args { get; set; }

        bool TopMost { get; set; }

        FormStartPosition StartPosition { get; set; }

        DialogResult ShowDialog(Form form);
    }

    public interface IFwDataInputDlgAdapter : IDisposable
    {
        bool TopMost { get; set; }

        FormStartPosition StartPosition { get; set; }

        DialogResult ShowDialog(IWin32Window form);

        string Caption { get; set; }

        string Data { get; set; }

        string Instructions { get; set; }
    }

    public interface IFwAskForDataArgsAdapter
    {
        bool Wrap { get; set; }

        string Message { get; set; }

        string Caption { get; set; }

        string InitialData { get; set; }

        bool BrowseEnabled { get; set; }

        string BrowseFileType { get; set; }
    }

    public interface IFwMessageEventArgsAdapter
    {
        string Message { get; set; }

        string Caption { get; set; }

        MessageBoxButtons Buttons { get; set; }

        MessageBoxIcon Icon { get; set; }

        MessageBoxDefaultButton DefaultButton { get; set; }

        bool Wrap { get; set; }

        bool DataRequired { get; set; }

        DialogResult SuppressionResponse { get; set; }
    }

    /// <summary>
    /// SiclWrapper holds one as RealSicl, and IFwIoManager hands out SiclWrappers, so code reaches
    /// Query and Output through that property.
    /// </summary>
    public interface IFwSiclAdapter
    {
        /// <summary>
        /// The framework's own connection object behind this adapter.
        /// </summary>
        object FwObject { get; }

        string Query(string query);

        void Output(string command);

        void CheckOutput(string command);

        bool Connect();

        void Disconnect();

        long Timeout { get; set; }

        string SiclAddress { get; }
    }

    public interface IFwSiclDeviceAdapter
    {
        string Address { get; set; }

        string DeviceName { get; set; }

        string FormattedAddress { get; set; }

        string FullErrorQuery { get; set; }

        bool DetermineErrorNumerically { get; set; }

        string NoErrString { get; set; }

        ConnectionType ConnectionMethod { get; set; }
    }

    public interface IFwTellArgsAdapter
    {
        EMsgType MessageType { get; set; }

        string Message { get; set; }

        string Caption { get; set; }

        bool Wrap { get; set; }
    }

    public interface IFwUserResponsePairAdapter
    {
        DialogResult DialogResult { get; }

        string Data { get; }
    }

    public interface IFwComplianceLimits
    {
        LimitsType Type { get; set; }

        string Max { get; set; }

        string Min { get; set; }

        int PrecisionLevel { get; set; }

        /// <summary>
        /// margin is passed by ref, so the caller must assign it before the call and afterwards
        /// reads whatever value Evaluate leaves there; Min and Max are strings.
        /// </summary>
        bool Evaluate(IFwEvaluator eval, double value, ref double margin);
    }
}
