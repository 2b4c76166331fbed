/*
 * Wraps the framework's TellArgs message record behind IFwTellArgsAdapter, passing the message,
 * caption and wrap flag straight through.
 */
namespace Agilent.N5467A.FwAdapter1.Classes
{
	using Agilent.N5467A.FrameworkApi;
	using Agilent.N5467A.FrameworkApi.Framework;
	using FwTellArgs = Agilent.Infiniium.AppFW.Basics.TellArgs;

	public class TellArgsAdapter : IFwTellArgsAdapter
	{
		private readonly FwTellArgs mFwObject;

		public TellArgsAdapter(FwTellArgs fwObject)
		{
			this.mFwObject = fwObject;
		}
		
		public EMsgType MessageType
		{
			get
			{
				// Converted by EnumConverters on both get and set, because the interface exposes
				// the API's EMsgType rather than the framework's message type.
				return EnumConverters.ToUdaType(this.mFwObject.MessageType);
			}
			
			set
			{
				this.mFwObject.MessageType = EnumConverters.ToFwType(value);
			}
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
	}
}
