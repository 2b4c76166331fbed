/*
 * Wraps a framework Sicl I/O session behind IFwSiclAdapter, forwarding queries, writes, connection
 * calls and the timeout to it unchanged.
 */
namespace Agilent.N5467A.FwAdapter1.Classes
{
	using Agilent.N5467A.FrameworkApi;
	using AgtAppUtilClass;

	public class SiclAdapter : IFwSiclAdapter
	{
		private readonly Sicl mFwObject;

		public SiclAdapter(Sicl fwObject)
		{
			this.mFwObject = fwObject;
		}

		/// <summary>
		/// Hands back the wrapped Sicl itself, typed only as object.
		/// </summary>
		public object FwObject
		{
			get
			{
				return this.mFwObject;
			}
		}

		public string Query(string query)
		{
			return this.mFwObject.Query(query);
		}

		public void Output(string command)
		{
			this.mFwObject.Output(command);
		}

		public void CheckOutput(string command)
		{
			this.mFwObject.CheckOutput(command);
		}

		public bool Connect()
		{
			return this.mFwObject.Connect();
		}

		public void Disconnect()
		{
			this.mFwObject.Disconnect();
		}

		/// <summary>
		/// Forwards to the session's own timeout, which the Uda query step sets in milliseconds and
		/// later restores.
		/// </summary>
		public long Timeout
		{
			get
			{
				return this.mFwObject.Timeout;
			}

			set
			{
				this.mFwObject.Timeout = value;
			}
		}

		public string SiclAddress
		{
			get
			{
				// Read-only here: the value comes from the session's DeviceAddress.
				return this.mFwObject.DeviceAddress;
			}
		}
	}
}
