// Stand-in for the Infiniium framework's Agilent.Infiniium.AppFW namespaces (not the real framework): the
// message types, the arguments of Tell/Ask/AskForData, the two message dialogs and the configuration
// exception that the adapter wraps.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AgtAppUtilClass;

namespace Agilent.Infiniium.AppFW.Basics
{
    public enum EMsgType
    {
        Info,
        Warning,
        Error,
        KeyLog,
        Prompt
    }

    public class TellArgs
    {
        public EMsgType MessageType { get; set; }

        public string Message { get; set; }

        public string Caption { get; set; }

        public bool Wrap { get; set; }
    }
}

namespace Agilent.Infiniium.AppFW.Remote
{
    public class MessageEventArgs : EventArgs
    {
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
    /// A message box built from its Args: the caption, the message and one button per name of Args.Buttons.
    /// </summary>
    public class UserMsgDlg : Form
    {
        private readonly Label mMessage = new Label { AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
        private readonly FlowLayoutPanel mButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
        private MessageEventArgs mArgs;

        public UserMsgDlg()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Controls.Add(mMessage);
            Controls.Add(mButtons);
            Args = new MessageEventArgs();
        }

        public MessageEventArgs Args
        {
            get
            {
                return mArgs;
            }

            set
            {
                mArgs = value;
                mShowArgs();
            }
        }

        private void mShowArgs()
        {
            Text = mArgs.Caption;
            mMessage.Text = mArgs.Message;
            mButtons.Controls.Clear();
            List<string> names = StringUtils.ParseMessageBoxButtonNames(mArgs.Buttons.ToString());
            int defaultIndex = UserMsg.DefaultButtonIndex(mArgs.DefaultButton, names.Count);

            // Right to left: add the last button first so that they read in order.
            for (int i = names.Count - 1; i >= 0; i--)
            {
                var result = (DialogResult)Enum.Parse(typeof(DialogResult), names[i]);
                var button = new Button { Text = names[i], DialogResult = result };
                mButtons.Controls.Add(button);
                if (i == defaultIndex)
                {
                    AcceptButton = button;
                }

                if (result == DialogResult.Cancel)
                {
                    CancelButton = button;
                }
            }
        }
    }

    /// <summary>
    /// Asks for one line of data: caption, instructions, a text box and OK / Cancel.
    /// </summary>
    public class DataInputDlg : Form
    {
        private readonly Label mInstructions = new Label { AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(10) };
        private readonly TextBox mData = new TextBox { Dock = DockStyle.Top, Width = 300 };

        public DataInputDlg()
        {
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(mData);
            Controls.Add(mInstructions);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Instructions
        {
            get { return mInstructions.Text; }
            set { mInstructions.Text = value; }
        }

        public string Data
        {
            get { return mData.Text; }
            set { mData.Text = value; }
        }
    }
}

namespace Agilent.Infiniium.AppFW.Remote.Exceptions
{
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(string message)
            : base(message)
        {
        }
    }
}
