/*
 * Receives the framework's lifecycle callbacks and passes most of them to one static MainModel. It
 * also runs user-configured steps read from a run.xml file at fixed points in the run. On app
 * start, run.xml is parsed before the model's own start handler runs. For FSL 14 it becomes a
 * per-test-group map plus an end-of-user-defined-group step tree, and for FSL 16 an app-exit step
 * tree. A static run state records whether the "User Defined" test group has begun: group-start
 * steps run only after that, and the end steps run once per start. Project-load callbacks grant
 * read-write or read-only access by comparing versions against the model's minimum compatible
 * version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Agilent.N5467A.Basics;
using Agilent.N5467A.FrameworkApi;
using static Agilent.N5467A.FrameworkApi.Framework.Api.Singletons;
using Agilent.N5467A.FwAdapter1.Singletons;
using Agilent.N5467A.FwAdapter1.Steps;
using Agilent.N5467A.GeneratedAppCore;
using Agilent.Infiniium.AppFW.Basics;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;
using Framework = Agilent.N5467A.FrameworkApi.Framework.Api;
using Settings = TestStepLib.Settings;

namespace Agilent.N5467A.FwAdapter1
{
	public class AppEvents : AppEventSink
	{
		#region Run State

		private enum UserDefinedGroupRunState
		{
			None,		// Default state, if we don't own the group. OnStartingTestGroup may be called any number of times (0 or more)
			Started,	// OnStartingTestGroup was called with a value of "User Defined"
			Ended,		// ExecuteEndTestGroup was called with a value of "User Defined"
		}

		/// <summary>
		/// Static, so it is shared across AppEvents instances, while the step fields below belong
		/// to each instance; only the FSL 14 paths ever move it away from None.
		/// </summary>
		private static UserDefinedGroupRunState sRunState = UserDefinedGroupRunState.None;

		#endregion

		/// <summary>
		/// Created once when the type is initialised; every forwarding callback below talks to this
		/// same instance.
		/// </summary>
		private static readonly MainModel sModel = new MainModel();

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnNeedUserDefinedAppInfo()
		{
			sModel.OnNeedUserDefinedAppInfo();
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnAppStartup()
		{
			sModel.OnAppStartup();
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnAppStarted()
		{
			// run.xml is processed first, and its exceptions are rethrown, so a malformed file
			// stops the model's OnAppStarted from running.
			mProcessRunFile(sModel.BuildProductType);
			sModel.OnAppStarted();
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override ProjectAccess OnLoadProject(Version appVersion)
		{
			// FSL 14 projects always open read-write; other product types are version-checked.
			if (sModel.BuildProductType == GeneratedProductType.Fsl14)
			{
				return ProjectAccess.ReadWrite;
			}

			Version minAppVersion = sModel.GetMinimumCompatibleAddInVersion();

			// Example: appVersion 2.0 with a minimum of 2.1 gives ReadOnly, while an equal or
			// higher version gives ReadWrite.
			return appVersion < minAppVersion ? ProjectAccess.ReadOnly : ProjectAccess.ReadWrite;
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override ProjectAccess OnLoadAddInProject(string addInName, Version addInVersion)
		{
			// Can't craft an Add-In project in FSL 16 until the product is launched. 
			if (sModel.BuildProductType == GeneratedProductType.Fsl16)
			{
				return ProjectAccess.ReadWrite;
			}

			// if this is not our add-in:
			if (!string.Equals(addInName, AppInfo.UdaAddInName, StringComparison.OrdinalIgnoreCase))
			{
				return ProjectAccess.ReadOnly;
			}

			Version minAppVersion = sModel.GetMinimumCompatibleAddInVersion();

			return addInVersion < minAppVersion ? ProjectAccess.ReadOnly : ProjectAccess.ReadWrite;
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnUserDebugModeChanged(bool isDebugMode)
		{
			sModel.OnUserDebugModeChanged(isDebugMode);
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnControlChanging(OneOfNCombo cbo)
		{
			// Passes the combo's variable name and its current value.
			sModel.OnConfigChanging(cbo.VariableName, cbo.GetComboValue());
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnStartingTrial()
		{
			sModel.OnStartingTrial();
		}

		// FSL 16 model does not have test groups.
		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnStartingTestGroup(string testGroupName, int testID)
		{
			if (sModel.BuildProductType == GeneratedProductType.Fsl14)
			{
				// Set the state of this add-in.
				if (string.Equals(testGroupName, "User Defined", StringComparison.OrdinalIgnoreCase))
				{
					// Once Started, every later group that has run.xml steps executes them,
					// including groups other than "User Defined", until the end handler sets
					// Ended.
					sRunState = UserDefinedGroupRunState.Started;
                    // Cleared again in mOnUserDefinedTestGroupEnded.
                    AgtAppUtilClass.Utils.UserDefinedApp = true;
 				}

				// If we should be running: Execute steps for this test group, if run.xml has any.
				TestStep groupSteps;
				if (sRunState == UserDefinedGroupRunState.Started && mOnStartingTestGroupSteps.TryGetValue(testGroupName, out groupSteps))
				{
					mExecuteStepContainerRecursive(groupSteps as TestStepContainer);
				}
			}
		}

		// FSL 16 model does not have test groups.
		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnUserDefinedTestGroupEnded()
		{
			// If we are running: Clean up, execute UserDefinedGroupEnded steps, and exit.
			if (sRunState == UserDefinedGroupRunState.Started)
			{
				// The Started check makes the end steps run at most once per start, even though
				// OnRunEnded can also arrive afterwards.
				mOnUserDefinedTestGroupEnded();
			}
		}

		public override void OnRunEnded()
		{
			// If we are running: Clean up, execute UserDefinedGroupEnded steps, and exit.
			if (sRunState == UserDefinedGroupRunState.Started)
			{
				mOnUserDefinedTestGroupEnded();
			}
		}

		private void mOnUserDefinedTestGroupEnded()
		{
			// There are no test groups for FSL 16 so they must call. OnUserDefinedTestGroupEnded. 
			if (sModel.BuildProductType == GeneratedProductType.Fsl14)
			{
				AgtAppUtilClass.Utils.UserDefinedApp = false;
				// Ended blocks a second call from this callback or OnRunEnded; only a new "User
				// Defined" group start resets it to Started.
				sRunState = UserDefinedGroupRunState.Ended;

				if (mOnUserDefinedGroupStepsEnded != null)
				{
					mExecuteStepContainerRecursive(mOnUserDefinedGroupStepsEnded as TestStepContainer);
				}
			}
		}

		[System.Security.Permissions.EnvironmentPermissionAttribute(
			System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
		public override void OnAppExit()
		{
			if (mOnAppExitSteps != null)
			{
				mExecuteStepContainerRecursive(mOnAppExitSteps as TestStepContainer);
			}

			sModel.OnAppExit();
		}

		/// <summary>
		/// Keyed by the Name attribute of each OnTestGroupStarting element; a repeated name
		/// overwrites the earlier entry.
		/// </summary>
		private readonly Dictionary<string, TestStep> mOnStartingTestGroupSteps = new Dictionary<string, TestStep>();
		private TestStep mOnUserDefinedGroupStepsEnded;
		private TestStep mOnAppExitSteps;

		private void mProcessRunFile(GeneratedProductType buildProductType)
		{
			// FSL 14 reads run.xml from the user-data UDA directory, and other product types read
			// it from the program-files app directory, each under a "config" subfolder.
			string udaDir = buildProductType == GeneratedProductType.Fsl14
				? Settings.GetInstance().ApplicationDataUdaDir
				: Settings.GetInstance().ProgramFilesAppDir;

			// Open up the run.xml file
			string path = Path.Combine(udaDir, "config");
			path = Path.Combine(path, "run.xml");

			if (!File.Exists(path))
			{
				// A missing file is not an error: no step trees are registered, and every run
				// event does nothing extra.
				return;
			}

			// A null XmlResolver means external references in the file are not fetched while
			// loading.
			var runOptions = new XmlDocument {PreserveWhitespace = true, XmlResolver = null};
			// Load sits outside the try, so a file that is not well-formed XML throws here without
			// the user message below.
			runOptions.Load(path);

		    try
			{
				// Only the first RunEvents element in the document is used.
				var runEvents = runOptions.GetElementsByTagName("RunEvents").Item(0) as XmlElement;
				if (runEvents == null)
				{
					throw new FormatException("run.xml missing element: RunEvents");
				}

				switch (buildProductType)
				{
					case GeneratedProductType.Fsl14:
						var onTestGroupStartingSteps = runEvents.GetElementsByTagName("OnTestGroupStarting");
						foreach (XmlElement groupNode in onTestGroupStartingSteps)
						{
							var step = mGetRunEventStep(groupNode);
							var groupName = groupNode.GetAttribute("Name");
							mOnStartingTestGroupSteps[groupName] = step;
						}

						var onUserDefinedTestGroupEndedSteps = runEvents.GetElementsByTagName("OnUserDefinedTestGroupEnded");
						var onUserDefinedTestGroupEnded = mGetRunEventStep(onUserDefinedTestGroupEndedSteps[0]);
						mOnUserDefinedGroupStepsEnded = onUserDefinedTestGroupEnded;
						break;

					case GeneratedProductType.Fsl16:
						mOnAppExitSteps = mProcessRunEventSteps(runEvents, "OnAppExit");
						break;

					default:
						throw new ArgumentOutOfRangeException("buildProductType");
				}
			}
			catch (Exception e)
			{
				// Tells the user, then rethrows so the failure still reaches OnAppStarted's
				// caller.
				AgtAppUtilClass.UserMsg.Tell("A run option is malformed. Details:\n" + e.Message, EMsgType.Error);
				throw;
			}
		}

		private static TestStep mProcessRunEventSteps(XmlElement elementRunEvents, string runEventElementName)
		{
			// Takes only the first matching element; when there is none it returns null, and that
			// event runs no steps.
			var runEventNode = elementRunEvents.GetElementsByTagName(runEventElementName).Item(0) as XmlElement;

			if(runEventNode != null)
			{
				return mGetRunEventStep(runEventNode);
			}

			return null;
		}

		/// <summary>
		/// Returns the step built from the first child element named Step, or null when none
		/// exists. Text and comment nodes and any further Step siblings are ignored. The xsi:type
		/// attribute picks the step class within the UDA step namespace.
		/// </summary>
		private static TestStep mGetRunEventStep(XmlNode xmlImplementation)
		{
			XmlNodeList elementsInNode = xmlImplementation.ChildNodes;

			foreach (XmlNode node in elementsInNode)
			{
				if (node is XmlElement)
				{
					var child = node as XmlElement;
					if (child.Name == "Step")
					{
						var stepType = child.GetAttribute("xsi:type");
						return TestStep.MakeStepFromXml(stepType, child, Framework.UdaStepNamespace);
					}
				}
			}

			return null;
		}

		private static void mExecuteStepContainerRecursive(TestStepContainer stepContainer)
		{
			// Reset and substep computation must come before the first GetNextSubstep; nested
			// containers go through the same sequence when they are recursed into.
			stepContainer.ResetStep();
			stepContainer.ComputeSubsteps();
			// The flag GetNextSubstep writes back is not read here.
			bool dummy = false;

			var step = stepContainer.GetNextSubstep(ref dummy);

			// Depth-first: a child container runs all of its substeps before its next sibling
			// runs, and leaf steps are performed in the order the container hands them out.
			while (step != null)
			{
				if (step is TestStepContainer)
				{
					mExecuteStepContainerRecursive(step as TestStepContainer);
				}
				else
				{
					step.PerformStep();
				}

				step = stepContainer.GetNextSubstep(ref dummy);
			}
		}
	}
}
