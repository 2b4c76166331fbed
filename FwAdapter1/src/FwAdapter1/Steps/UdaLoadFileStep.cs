/*
 * A command step that makes an instrument load a file. It works out the directory where the
 * instrument can reach the file, transferring a copy first when the instrument is remote and a
 * transfer command exists. It then sets Command to the SCPI prefix followed by the quoted full
 * path and hands the connection to the base command step. The path, prefix and suffix properties
 * store raw text and substitute variables on every read. ImplementPerformStep runs as a normal run
 * on the framework's scope connection, while Execute(IFwSiclAdapter) runs as a debug run on the
 * connection it is given.
 */
using System;
using System.IO;
using System.Reflection;
using Agilent.N5467A.FrameworkApi;
using AgilentATE.Framework;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi.Framework;
using static Agilent.N5467A.FrameworkApi.Framework.Api.Singletons;
using Agilent.N5467A.FwAdapter1.Classes;
using Agilent.N5467A.GeneratedAppCore;
using TestStepLib;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    [Obfuscation(Exclude = true)]
    public class UdaLoadFileStep : UdaCommandStep, IUdaLoadFileStep
    {
		public UdaLoadFileStep()
		{
		}

		/// <summary>
		/// A null source throws; otherwise every property is filled from the XML through Utils.
		/// </summary>
		public UdaLoadFileStep(System.Xml.XPath.IXPathNavigable xmlImplementation)
		{
			if (xmlImplementation == null)
			{
				throw new ArgumentException("While restoring a UdaLoadFileStep, encountered a null xmlImplementation.");
			}

			Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
		}

		public string FileType { get; set; }
		public string DebugPath { get; set; }

		public string ScpiPrefix
		{
			get
			{
				// Variables are substituted at read time, so the result follows the current
				// variable values rather than those at load time.
				return Api.Singletons.Evaluator.SubstituteVars(mScpiPrefix);
			}
			set
			{
				mScpiPrefix = value;
			}
		}

		public string SourceFullPath
		{
			get
			{
				return Api.Singletons.Evaluator.SubstituteVars(mSourceFullPath);
			}
			set
			{
				mSourceFullPath = value;
			}
		}

		public string TransferSuffix
		{
			get
			{
				return Api.Singletons.Evaluator.SubstituteVars(mTransferSuffix);
			}
			set
			{
				mTransferSuffix = value;
			}
		}

        public override bool ImplementPerformStep()
        {
            Execute(AgilentATE.Framework.FW.IO.Scope, false);
            return true;
        }

		public override void Execute(IFwSiclAdapter io)
        {
			Execute(io.FwObject as AgtAppUtilClass.Sicl, true);
        }

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		private void Execute(AgtAppUtilClass.Sicl io, bool debugRun)
		{
			// Each read of SourceFullPath repeats the substitution; the file name and directory
			// are split from it once here.
			var fileName = Path.GetFileName(SourceFullPath);
			var pathOnUserApp = Path.GetDirectoryName(SourceFullPath);

			var udaIo = ClassConverters.ToUdaType(io);

	        String fullPath;

            // A local address means the instrument can open host paths directly, so no transfer is
            // needed.
            if (HardwareProfile.IsSiclAddressLocal(io.DeviceAddress))
            {
                // fsl 14 on local machine, or fsl 16 in sim mode
                if (debugRun)
                {
                    fullPath = pathOnUserApp;
                }
                else
                {
                    // Looks for a bundled copy in a folder beside the executing assembly named
                    // after FileType in lower case plus "s". For example, FileType "Setup" gives a
                    // "setups" folder, and that folder is used only if it already holds a file of
                    // the same name.
                    var appDir = Assembly.GetExecutingAssembly().Location;
                    var pathOnScope = Path.Combine(Path.GetDirectoryName(appDir), FileType.ToLower() + "s");
                    var scopeResourcePath = Path.Combine(pathOnScope, fileName);

                    fullPath = File.Exists(scopeResourcePath) ? pathOnScope : pathOnUserApp;
                }
            }
            else
            {
                // fsl 14 and 16 standalone
                string scpiCommand = HostPlatformModel.CurrentProfile.MakeFileTransferScpiCommand_RequiresFsl14(udaIo);
				// When the host profile gives no transfer command, nothing is copied and the
				// directory comes from DebugPath.
				if (String.IsNullOrEmpty(scpiCommand))
                {
                    fullPath = DebugPath;
                }
                else
                {
					if (debugRun)
					{
						fullPath = pathOnUserApp;
					}
					else
					{
	                    var appDir = Assembly.GetExecutingAssembly().Location;
	                    var pathOnScope = Path.Combine(Path.GetDirectoryName(appDir), FileType.ToLower() + "s");
	                    var scopeResourcePath = Path.Combine(pathOnScope, fileName);

	                    fullPath = File.Exists(scopeResourcePath) ? pathOnScope : pathOnUserApp;
					}

                    var sourceFullPath = Path.Combine(fullPath, fileName);
					var destinationDir = HostPlatformModel.CurrentProfile.MakeFileTransferDestinationPath_RequiresFsl14(udaIo);
					// The copy is renamed, e.g. source "a.set" with suffix "1" becomes
					// "transferred1.set". Reassigning fileName makes the final command below use
					// this new name.
					fileName = "transferred" + TransferSuffix + Path.GetExtension(fileName);
					var destinationFullPath = Path.Combine(destinationDir, fileName);

					var transferer = new FileTransferer();
					// Timeout is cast to int for the transfer call.
					transferer.Execute(io, scpiCommand, sourceFullPath, destinationFullPath, (int)Timeout);

					// From here on the command points at the transferred copy in the destination
					// directory.
					fullPath = destinationDir;
                }
            }

            var fullPathWithFile = Path.Combine(fullPath, fileName);
            // Example: prefix "PFX" and path C:\d\a.set give PFX 'C:\d\a.set'.
            Command = mGenerateScpiCommand(ScpiPrefix, fullPathWithFile);

            base.Execute(udaIo);
        }

        private string mGenerateScpiCommand(string scpiPrefix, string fullPath)
        {
            return scpiPrefix + " '" + fullPath + "'";
        }

		private class FileTransferer
		{
			internal void Execute(AgtAppUtilClass.Sicl io, string scpi, string sourceFullPath, string destinationFullPath, int timeoutInMilliSeconds)
			{
				io.TransferBinaryFile(AgtAppUtilClass.Sicl.FileTransferDirection.AppToFw, scpi, sourceFullPath, destinationFullPath, timeoutInMilliSeconds);
				// Waits one second after each transfer before returning to build and send the load
				// command.
				System.Threading.Thread.Sleep(1000);
			}
		}


		private string mScpiPrefix;
		private string mSourceFullPath;
		private string mTransferSuffix;
    }
}
