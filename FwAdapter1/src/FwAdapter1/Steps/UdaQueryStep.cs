/*
 * Step that sends a query to an instrument and returns the trimmed reply, also storing it in a
 * named setting when one is given. Execute puts the step's timeout on the session for the query
 * only and restores the old value afterwards.
 */
namespace Agilent.N5467A.FwAdapter1.Steps
{
	using System;
	using System.Reflection;
	using Agilent.N5467A.FrameworkApi;
	using Agilent.N5467A.FrameworkApi.Framework;
	using Agilent.N5467A.GeneratedAppCore;
	using AgtAppUtilClass;
	using TestStepLib.Steps;
	using Utils = Agilent.N5467A.GeneratedAppCore.Utils;
	using System.Security.Permissions;
	using System.Xml.XPath;


	[System.Reflection.Obfuscation(Exclude=true)]
	public class UdaQueryStep : TestStep, IUdaQueryStep
	{
		public UdaQueryStep()
			: base()
		{
		}

		public UdaQueryStep(IXPathNavigable xmlImplementation)
			: base()
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaQueryStep, " + "encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		public string Instrument
		{
			get;
			set;
		}

		public string Query
		{
			get;
			set;
		}

		public long TimeoutInMilliseconds
		{
			get;
			set;
		}

		public string ReservedVariableName
		{
			get;
			set;
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// The reply is discarded here; only the reserved variable keeps it.
			this.Execute(null);
			return true;
		}

		public string Execute(IFwSiclAdapter ioAdapter)
		{
			string retVal;
			Sicl io;
			if (ioAdapter == null)
			{
				SiclWrapper wrapper = Api.Singletons.IoManager.GetConnection(this.Instrument);
				io = ClassConverters.ToFwType(wrapper.RealSicl);
			}
			else
			{
				io = ClassConverters.ToFwType(ioAdapter);
			}

			long origTimeout = io.Timeout;
			try
			{
				io.Timeout = this.TimeoutInMilliseconds;

				// Trim strips leading and trailing whitespace, so a reply of 1.5 followed by a
				// newline becomes 1.5.
				retVal = io.Query(this.Query).Trim();
				this.mSetReservedVariable(retVal);
			}
			finally
			{
				// Restored even when the query throws, so the session keeps its previous timeout.
				io.Timeout = origTimeout;
			}

			return retVal;
		}

		public void mSetReservedVariable(string value)
		{
			// With no variable name, the reply is only returned and not stored.
			if (string.IsNullOrEmpty(this.ReservedVariableName))
			{
				return;
			}

			Api.Singletons.Settings.SetSetting(this.ReservedVariableName, value);
		}
	}
}
