/*
 * Implements IFwAppInfo by passing every property read and write, and every scope-compatibility
 * call, straight through to the framework's FW.AppInfo object. The adapter holds no state of its
 * own, so values set through it are the same ones any other code reading FW.AppInfo sees.
 */
using System;
using AgilentATE.Framework;
using Agilent.N5467A.FrameworkApi;

namespace Agilent.N5467A.FwAdapter1.Singletons
{
    public class AppInfoAdapter : IFwAppInfo
    {
        public string ApplicationName
        {
			get
			{
                return AgilentATE.Framework.FW.AppInfo.ApplicationName;
			}
			set
			{
                AgilentATE.Framework.FW.AppInfo.ApplicationName = value;
			}
        }

        public Version ApplicationVersion
        {
			get
			{
				return AgilentATE.Framework.FW.AppInfo.ApplicationVersion;
			}
			set
			{
                AgilentATE.Framework.FW.AppInfo.ApplicationVersion = value;
			}
        }

        public Version UdaAddInUserDefinedVersion
        {
			get
			{
				return AgilentATE.Framework.FW.AppInfo.UdaAddInUserDefinedVersion;
			}
			set
			{
                AgilentATE.Framework.FW.AppInfo.UdaAddInUserDefinedVersion = value;
			}
        }

        public String UdaAddInName
        {
			get
			{
				return AgilentATE.Framework.FW.AppInfo.UdaAddInName;
			}
			set
			{
				AgilentATE.Framework.FW.AppInfo.UdaAddInName = value;
			}
        }

        /// <summary>
        /// The four _RequiresFsl14 methods manage two separate compatibility lists, one for the
        /// application and one for the add-in. Nothing in this class checks the product type the
        /// suffix names.
        /// </summary>
        public void ClearScopeCompatibilityInfo_RequiresFsl14()
        {
            AgilentATE.Framework.FW.AppInfo.ClearScopeCompatibilityInfo();
        }

        public void ClearScopeCompatibilityInfoAddIn_RequiresFsl14()
        {
			AgilentATE.Framework.FW.AppInfo.ClearScopeCompatibilityInfoAddIn();
        }

        /// <summary>
        /// frameVersion and minimumVersion are forwarded unchanged as one entry in the application
        /// list.
        /// </summary>
        public void AddScopeCompatibilityInfo_RequiresFsl14(int frameVersion, System.Version minimumVersion)
        {
			AgilentATE.Framework.FW.AppInfo.AddScopeCompatibilityInfo(frameVersion, minimumVersion);
        }

        public void AddScopeCompatibilityInfoAddIn_RequiresFsl14(int frameVersion, System.Version minimumVersion)
        {
			AgilentATE.Framework.FW.AppInfo.AddScopeCompatibilityInfoAddIn(frameVersion, minimumVersion);
        }
    }
}
