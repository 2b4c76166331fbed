/*
 * Implements IFwRunManager by forwarding sleep, step progress and the user-stop flag to FW.Run,
 * and holds no state of its own.
 */
using Agilent.N5467A.FrameworkApi;
using AgilentATE.Framework;

namespace Agilent.N5467A.FwAdapter1.Singletons
{
  public class RunManagerAdapter : IFwRunManager
  {
    public void Sleep(int milliseconds)
    {
      FW.Run.Sleep(milliseconds);
    }

    public double TestStepProgress
    {
      get
      {
        return FW.Run.TestStepProgress;
      }

      set
      {
        FW.Run.TestStepProgress = value;
      }
    }

    public bool UserStopped
    {
      get
      {
        return FW.Run.UserStopped;
      }
    }
  }
}
