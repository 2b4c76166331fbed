/*
 * A step that moves a file between the application host and an instrument over a named connection.
 * Its properties arrive as strings from XML: Direction is parsed into an enum, the timeout into an
 * int, and both paths keep their raw text with variables substituted on each read. Execute copies
 * with File.Copy when the device is a local scope. Otherwise it picks a SCPI command and calls the
 * connection's binary transfer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using AgilentATE.Framework;
using Agilent.N5467A.FrameworkApi;
using TestStepLib;
using TestStepLib.Steps;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi.Framework;
using static Agilent.N5467A.FrameworkApi.Framework.Api.Singletons;
using Agilent.N5467A.FwAdapter1.Singletons;
using Agilent.N5467A.GeneratedAppCore;
using Sicl = AgtAppUtilClass.Sicl;

namespace Agilent.N5467A.FwAdapter1.Steps
{
	[Obfuscation(Exclude = true)]
	public class UdaTransferFileStep : TestStep, IUdaTransferFileStep
	{
		public UdaTransferFileStep()
		{
		}

		public UdaTransferFileStep(System.Xml.XPath.IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaTransferFileStep, encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override bool ImplementPerformStep()
		{
			// Looks up the connection by the Instrument name and runs the transfer on its
			// RealSicl.
			var io = IoManager.GetConnection(Instrument);
			Execute(io.RealSicl);
			return true;
		}

	    public string Instrument
	    {
	        get;
	        set;
	    }

	    public string Scpi
	    {
	        get;
	        set;
	    }

		public string Direction {
			get
			{
				return mDirection.ToString();
			}
			set
			{
				// Enum.Parse is case-sensitive here and throws on a name that is not a
				// FileTransferDirection member.
				mDirection = (FileTransferDirection)Enum.Parse(typeof(FileTransferDirection), value);
			}
		}

		public string SourceFullPath {
			get
			{
				return Api.Singletons.Evaluator.SubstituteVars(mSourceFullPath);
			}
			set
			{
				mSourceFullPath = value;
			}
		}

		public string DestinationFullPath {
			get
			{
				return Api.Singletons.Evaluator.SubstituteVars(mDestinationFullPath);
			}
			set
			{
				mDestinationFullPath = value;
			}
		}

		public string TimeoutInMilliseconds {
			get
			{
				return mTimeoutInMilliseconds.ToString(CultureInfo.InvariantCulture);
			}
			set
			{
				// int.Parse throws on text that is not a whole number, so a bad value fails when
				// the property is set.
				mTimeoutInMilliseconds = int.Parse(value);
			}
		}

		public void Execute(IFwSiclAdapter io)
		{
			Sicl fwIo = ClassConverters.ToFwType(io);

			// A scope at a local address shares the host's file system, so the file is copied
			// directly, overwriting any existing destination, and Direction is not used.
			if (fwIo.DeviceName == "scope" && HardwareProfile.IsSiclAddressLocal(fwIo.DeviceAddress))
			{
				File.Copy(SourceFullPath, DestinationFullPath, true);
				return;
			}

			Sicl.FileTransferDirection dir = ClassConverters.ToFwType(mDirection);
			string scpiCommand;
			if (fwIo.DeviceName == "scope")
			{
				// For the scope, FwToApp uses the profile's query form and any other direction its
				// command form; every other device uses the Scpi property as given.
				scpiCommand = (dir == Sicl.FileTransferDirection.FwToApp)
				? HostPlatformModel.CurrentProfile.MakeFileTransferScpiQuery_RequiresFsl16(io)
				: HostPlatformModel.CurrentProfile.MakeFileTransferScpiCommand_RequiresFsl14(io);
			}
			else
			{
				scpiCommand = Scpi;
			}
			fwIo.TransferBinaryFile(dir, scpiCommand,
					SourceFullPath, DestinationFullPath, mTimeoutInMilliseconds);
		}

		private string mDestinationFullPath;
		private FileTransferDirection mDirection;
		private string mSourceFullPath;
		private int mTimeoutInMilliseconds;
	}
}
