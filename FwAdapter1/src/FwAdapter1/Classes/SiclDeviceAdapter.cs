/*
 * Wraps a framework SiclDevice description, covering its address, name, error-query settings and
 * connection method, behind IFwSiclDeviceAdapter. String and bool properties pass straight through
 * to the wrapped object. Only the connection method is translated between the framework enum and
 * the API's ConnectionType.
 */
namespace Agilent.N5467A.FwAdapter1.Classes
{
	using Agilent.N5467A.FrameworkApi;
	using Agilent.N5467A.FrameworkApi.Framework;
	using AgtAppUtilClass;

	public class SiclDeviceAdapter : IFwSiclDeviceAdapter
	{
		private readonly SiclDevice mFwObject;

		public SiclDeviceAdapter(SiclDevice fwObject)
		{
			this.mFwObject = fwObject;
		}
		
		public string Address
		{
			get
			{
				return this.mFwObject.Address;
			}

			set
			{
				this.mFwObject.Address = value;
			}
		}
		
		public string DeviceName
		{
			get
			{
				return this.mFwObject.DeviceName;
			}

			set
			{
				this.mFwObject.DeviceName = value;
			}
		}
		
		public string FormattedAddress
		{
			get
			{
				return this.mFwObject.FormattedAddress;
			}

			set
			{
				this.mFwObject.FormattedAddress = value;
			}
		}
		
		public string FullErrorQuery
		{
			get
			{
				return mFwObject.FullErrorQuery;
			}

			set
			{
				this.mFwObject.FullErrorQuery = value;
			}
		}
		
		public bool DetermineErrorNumerically
		{
			get
			{
				return this.mFwObject.DetermineErrorNumerically;
			}

			set
			{
				this.mFwObject.DetermineErrorNumerically = value;
			}
		}
		
		public string NoErrString
		{
			get
			{
				return this.mFwObject.NoErrString;
			}

			set
			{
				this.mFwObject.NoErrString = value;
			}
		}
		
		public Agilent.N5467A.FrameworkApi.Framework.ConnectionType ConnectionMethod
		{
			get
			{
				// EnumConverters maps the framework's connection type to the API's ConnectionType
				// on get and back on set, so each value crosses between the two enum types only
				// through those converters.
				return EnumConverters.ToUdaType(this.mFwObject.ConnectionMethod);
			}

			set
			{
				this.mFwObject.ConnectionMethod = EnumConverters.ToFwType(value);
			}
		}
	}
}
