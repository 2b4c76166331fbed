/*
 * Implements IFwSingletons by handing out framework adapters. Every property read constructs a new
 * adapter and nothing is cached, so two reads never return the same object. Any shared state
 * therefore lives behind the adapters, in what they forward to, as EvaluatorAdapter and
 * RunManagerAdapter show.
 */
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
        return new IoManagerAdapter();
      }
    }

    public IFwRunManager RunManager
    {
      get
      {
        return new RunManagerAdapter();
      }
    }

    public IFwSettings Settings
    {
      get
      {
        return new SettingsAdapter();
      }
    }

    public IFwEvaluator Evaluator
    {
      get
      {
        return new EvaluatorAdapter();
      }
    }

    public IFwConfig Config
    {
      get
      {
        return new ConfigAdapter();
      }
    }

    public IFwAppInfo AppInfo
    {
      get
      {
        return new AppInfoAdapter();
      }
    }

    public IFwHardwareProfile HardwareProfile
    {
      get
      {
        return new HardwareProfileAdapter();
      }
    }
  }
}
