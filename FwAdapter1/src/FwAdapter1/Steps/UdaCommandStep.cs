/*
 * User-defined step that sends one command string to an instrument connection and can read the
 * instrument's error queue into a cache afterwards. Its string properties wrap CommandStep fields:
 * the command is StepDescriptor and the instrument is Device. Both run paths meet in mExecute,
 * which picks the session, sends the command and restores the session timeout.
 */
namespace Agilent.N5467A.FwAdapter1.Steps
{
	using System;
	using System.Globalization;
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
	public class UdaCommandStep : CommandStep, IUdaCommandStep
	{
		public UdaCommandStep()
			: base()
		{
		}

		public UdaCommandStep(IXPathNavigable xmlImplementation)
			: base()
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaCommandStep, " + "encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		public string IgnoreLeaveError
		{
			get
			{
				return this.IgnoreError.ToString(CultureInfo.InvariantCulture);
			}

			set
			{
				// bool.Parse accepts only True or False, in any case; turning IgnoreError on also
				// clears ClearErrors, while turning it off leaves ClearErrors alone.
				this.IgnoreError = bool.Parse(value);
				if (this.IgnoreError)
				{
					this.ClearErrors = false;
				}
			}
		}

		public string WaitForOperationComplete
		{
			get
			{
				return this.DoOpc.ToString(CultureInfo.InvariantCulture);
			}

			set
			{
				this.DoOpc = bool.Parse(value);
			}
		}

		public string Command
		{
			get
			{
				return this.StepDescriptor;
			}

			set
			{
				this.StepDescriptor = value;
			}
		}
		public string Instrument
		{
			get
			{
				return this.Device;
			}
			set
			{
				this.Device = value;
			}
		}

		public string TimeoutInMilliseconds
		{
			get
			{
				return this.Timeout.ToString();
			}
			set
			{
				this.Timeout = long.Parse(value);
			}
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// As a test step it looks up the connection by Instrument and asks SendCommand for its
			// special preset handling; Execute skips that handling.
			this.mExecute(null, true);
			return true;
		}

		[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
		public virtual void Execute(IFwSiclAdapter siclAdapter)
		{
			this.mExecute(siclAdapter, false);
		}

		private void mExecute(IFwSiclAdapter siclAdapter, bool doSpecialPresetHandling)
		{
			Sicl io;
			SiclWrapper wrapper;
			if (siclAdapter == null)
			{
				wrapper = Api.Singletons.IoManager.GetConnection(this.Instrument);
				io = ClassConverters.ToFwType(wrapper.RealSicl);
			}
			else
			{
				io = ClassConverters.ToFwType(siclAdapter);
			}

			// Restored in finally so any timeout change made while sending does not outlive the
			// call, even when it throws.
			long origTimeout = io.Timeout;
			try
			{
				this.SendCommand(io, this.StepDescriptor, doSpecialPresetHandling);
				if (this.IgnoreError)
				{
					// Reached only when SendCommand returned normally.
					new ErrorQueueCacher().Execute(io);
				}
			}
			finally
			{
				io.Timeout = origTimeout;
			}
		}

		private class ErrorQueueCacher
		{
			internal void Execute(Sicl io)
			{
				io.ReadErrorQueueIntoCache();
			}
		}
	}
}
