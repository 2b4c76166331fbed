using System.Windows.Forms;

namespace Agilent.N5467A.FrameworkApi.Framework
{
    /// <summary>
    /// The plain data of a question to the user, handed to Api.StaticMethods.Ask.
    /// </summary>
    public class MessageEventArgsWrapper : IFwMessageEventArgsAdapter
    {
        /// <summary>
        /// Unset members keep their zero values: Buttons OK, Icon None, DefaultButton Button1,
        /// SuppressionResponse None.
        /// </summary>
        public string Message { get; set; }

        public string Caption { get; set; }

        public MessageBoxButtons Buttons { get; set; }

        public MessageBoxIcon Icon { get; set; }

        public MessageBoxDefaultButton DefaultButton { get; set; }

        public bool Wrap { get; set; }

        public bool DataRequired { get; set; }

        public DialogResult SuppressionResponse { get; set; }
    }

    /// <summary>
    /// The plain data of a request for data from the user, handed to Api.StaticMethods.AskForData.
    /// </summary>
    public class AskForDataArgsWrapper : IFwAskForDataArgsAdapter
    {
        /// <summary>
        /// Unset strings stay null, not empty.
        /// </summary>
        public bool Wrap { get; set; }

        public string Message { get; set; }

        public string Caption { get; set; }

        public string InitialData { get; set; }

        public bool BrowseEnabled { get; set; }

        public string BrowseFileType { get; set; }
    }
}
