/*
 * Implements IFwEvaluator by forwarding every call to Evaluator.Instance, and keeps no state of
 * its own. Many adapters can therefore be created, for example one per SingletonAdapters.Evaluator
 * read, and all of them reach the same Evaluator.Instance.
 */
using Agilent.N5467A.FrameworkApi;
using TestStepLib;

namespace Agilent.N5467A.FwAdapter1.Singletons
{
  public class EvaluatorAdapter : IFwEvaluator
  {
    public double Evaluate(string str)
    {
      return Evaluator.Instance.Evaluate(str);
    }

    public double GetVar(string var)
    {
      return Evaluator.Instance.GetVar(var);
    }

    public bool IsVarDefined(string var)
    {
      return Evaluator.Instance.IsVarDefined(var);
    }

    public string SubstituteVars(string input)
    {
      return Evaluator.Instance.SubstituteVars(input);
    }

    public void SetVar(string var, string val)
    {
      Evaluator.Instance.SetVar(var, val);
    }

    public void SetVar(string var, double val)
    {
      Evaluator.Instance.SetVar(var, val);
    }

    public void RemoveVar(string var)
    {
      Evaluator.Instance.RemoveVar(var);
    }

    /// <summary>
    /// Gives code in this assembly the underlying evaluator as an untyped object.
    /// </summary>
    internal object FwObject
    {
      get
      {
        return Evaluator.Instance;
      }
    }
  }
}
