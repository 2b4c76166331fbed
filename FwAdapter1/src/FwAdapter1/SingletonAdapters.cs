using System;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FwAdapter1.Singletons;


namespace Agilent.N5467A.FwAdapter1
{
  [Serializable]
  public class SingletonAdapters : IFwSingletons
  {
    public IFwIoManager IoManager
    {
      get
      {
        IoManagerAdapter retVal = new IoManagerAdapter();
        return retVal;
      }
    }

    public IFwRunManager RunManager
    {
      get
      {
        RunManagerAdapter retVal = new RunManagerAdapter();
        return retVal;
      }
    }

    public IFwSettings Settings
    {
      get
      {
        SettingsAdapter retVal = new SettingsAdapter();
        return retVal;
      }
    }

    public IFwEvaluator Evaluator
    {
      get
      {
        EvaluatorAdapter retVal = new EvaluatorAdapter();
        return retVal;
      }
    }

    public IFwConfig Config
    {
      get
      {
        ConfigAdapter retVal = new ConfigAdapter();
        return retVal;
      }
    }

    public IFwAppInfo AppInfo
    {
      get
      {
        AppInfoAdapter retVal = new AppInfoAdapter();
        return retVal;
      }
    }

    public IFwHardwareProfile HardwareProfile
    {
      get
      {
        HardwareProfileAdapter retVal = new HardwareProfileAdapter();
        return retVal;
      }
    }
  }
}
