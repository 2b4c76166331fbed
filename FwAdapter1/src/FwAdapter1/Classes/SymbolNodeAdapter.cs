/*
 * Wraps a MathExpr SymbolNode and adds the IFwSymbolNode Symbol property to the child navigation
 * inherited from NodeAdapter. Symbol and ToString both read straight from the wrapped node.
 */
using Agilent.N5467A.FrameworkApi;
using MathExpr;

namespace Agilent.N5467A.FwAdapter1.Classes
{
  public class SymbolNodeAdapter :
    NodeAdapter,
    IFwSymbolNode
  {
    private readonly SymbolNode mFwObject;

    public SymbolNodeAdapter(SymbolNode fwObject)
      : base(fwObject)
    {
      mFwObject = fwObject;
    }

    public string Symbol
    {
      get
      {
        return mFwObject.Symbol;
      }
    }

    public override string ToString()
    {
      return mFwObject.ToString();
    }
  }
}
