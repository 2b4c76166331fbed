/*
 * Wraps a MathExpr MulDivNode as an IFwNode. The NodeAdapter base supplies child access and
 * ChildCount, and ToString returns the wrapped node's text.
 */
using MathExpr;

namespace Agilent.N5467A.FwAdapter1.Classes
{
  public class MulDivNodeAdapter :
    NodeAdapter
  {
    private readonly MulDivNode mFwObject;

    public MulDivNodeAdapter(MulDivNode fwObject)
      : base(fwObject)
    {
      mFwObject = fwObject;
    }

    public override string ToString()
    {
      return mFwObject.ToString();
    }
  }
}
