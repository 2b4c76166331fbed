/*
 * Wraps the framework's message event arguments behind IFwMessageEventArgsAdapter, so callers read
 * and set the dialog text, caption, buttons, icon, default button and flags through the interface.
 * Each getter reads and each setter writes the wrapped object directly, so changes made here are
 * visible to whoever holds that event object.
 */
namespace Agilent.N5467A.FwAdapter1.Classes
{
	using System.Windows.Forms;
	using Agilent.N5467A.FrameworkApi;
	using Infiniium.AppFW.Remote;

	public class MessageEventArgsAdapter : IFwMessageEventArgsAdapter
	{
		private readonly MessageEventArgs mFwObject;

		public MessageEventArgsAdapter(MessageEventArgs fwObject)
		{
			// A null framework object is stored as is; any later property access then throws
			// NullReferenceException.
			this.mFwObject = fwObject;
		}

		public string Message
		{
			get
			{
				return this.mFwObject.Message;
			}

			set
			{
				this.mFwObject.Message = value;
			}
		}

		public string Caption
		{
			get
			{
				return this.mFwObject.Caption;
			}

			set
			{
				this.mFwObject.Caption = value;
			}
		}

		public MessageBoxButtons Buttons
		{
			get
			{
				return this.mFwObject.Buttons;
			}
			
			set
			{
				this.mFwObject.Buttons = value;
			}
		}

		public MessageBoxIcon Icon
		{
			get
			{
				return this.mFwObject.Icon;
			}

			set
			{
				this.mFwObject.Icon = value;
			}
		}

		public MessageBoxDefaultButton DefaultButton
		{
			get
			{
				return this.mFwObject.DefaultButton;
			}

			set
			{
				this.mFwObject.DefaultButton = value;
			}
		}

		public bool Wrap
		{
			get
			{
				return this.mFwObject.Wrap;
			}

			set
			{
				this.mFwObject.Wrap = value;
			}
		}

		public bool DataRequired
		{
			get
			{
				return this.mFwObject.DataRequired;
			}

			set
			{
				this.mFwObject.DataRequired = value;
			}
		}

		/// <summary>
		/// Stored as a Windows Forms DialogResult; this setter accepts any value of that enum
		/// without checking it.
		/// </summary>
		public DialogResult SuppressionResponse
		{
			get
			{
				return this.mFwObject.SuppressionResponse;
			}

			set
			{
				this.mFwObject.SuppressionResponse = value;
			}
		}
	}
}
