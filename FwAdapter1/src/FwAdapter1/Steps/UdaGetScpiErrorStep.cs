/*
 * Test step that works with an instrument's cached SCPI errors. With no variable name it clears
 * that cache. Otherwise it reads one error from the cache and stores it as a setting under that
 * name. The instrument interface is the one the caller passes or, when none is given, comes from
 * the IoManager connection named by Instrument.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using System.Xml.XPath;
using Agilent.N5467A.GeneratedAppCore;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using TestStepLib.Steps;

namespace Agilent.N5467A.FwAdapter1.Steps
{
  [Obfuscation(Exclude = true)]
  public class UdaGetScpiErrorStep :
    TestStep,
    IUdaGetScpiErrorStep
  {
    public UdaGetScpiErrorStep()
    {
    }

    /// <summary>
    /// Fills Instrument and VariableName from the stored XML, and rejects a null document at once.
    /// </summary>
    public UdaGetScpiErrorStep(IXPathNavigable xmlImplementation)
    {
      if (xmlImplementation == null)
      {
        throw new ArgumentException("While restoring a UdaGetScpiErrorStep, encountered a null xmlImplementation.");
      }

      Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
    }

    public string Instrument
    {
      get;
      set;
    }

    public string VariableName
    {
      get;
      set;
    }

    [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    public override bool ImplementPerformStep()
    {
      // Passes null so the connection is looked up by Instrument. The step returns true unless
      // Execute throws.
      Execute(null);
      return true;
    }

    public string Execute(IFwSiclAdapter ioAdapter)
    {
      AgtAppUtilClass.Sicl iface;

      if (ioAdapter == null)
      {
        SiclWrapper ioMgrSicl = Api.Singletons.IoManager.GetConnection(Instrument);
        iface = ClassConverters.ToFwType(ioMgrSicl.RealSicl);
      }
      else
      {
        iface = ClassConverters.ToFwType(ioAdapter);
      }

      string retVal;
      // A null or empty VariableName means clear. The returned text is then a status message, not
      // an error read from the instrument.
      if (string.IsNullOrEmpty(VariableName))
      {
        iface.ClearCachedErrors();
        retVal = "All errors cleared for " + Instrument;
      }
      else
      {
        retVal = iface.GetErrorFromCache();
        Api.Singletons.Settings.SetSetting(VariableName, retVal);
      }

      return retVal;
    }
  }
}
