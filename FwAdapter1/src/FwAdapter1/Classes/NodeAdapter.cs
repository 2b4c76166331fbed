/*
 * Base for adapters that expose a MathExpr parse tree through the framework's IFwNode interface.
 * Each adapter keeps the Node it wraps. The indexer wraps a child only when it is read, through
 * MakeNode, so a tree is wrapped one level at a time as callers walk it rather than copied up
 * front.
 */
using Agilent.N5467A.FrameworkApi;
using MathExpr;

namespace Agilent.N5467A.FwAdapter1.Classes
{
  public abstract class NodeAdapter : IFwNode
  {
    private readonly Node mFwObject;

    protected NodeAdapter(Node fwObject)
    {
      mFwObject = fwObject;
    }

    public int ChildCount
    {
      get
      {
        return mFwObject.ChildCount;
      }
    }

    /// <summary>
    /// Each read allocates a new adapter, so two reads of the same index give distinct objects that
    /// must not be compared by reference.
    /// </summary>
    public virtual IFwNode this[int i]
    {
      get
      {
        Node child = mFwObject[i];
        return MakeNode(child);
      }
    }

    /// <summary>
    /// Chooses the adapter by runtime type, testing the types in the order shown, and the first
    /// match wins.
    /// </summary>
    public static IFwNode MakeNode(Node realNode)
    {
      if (realNode is FxNode)
      {
        return new FxNodeAdapter(realNode as FxNode);
      }

      if (realNode is SymbolNode)
      {
        return new SymbolNodeAdapter(realNode as SymbolNode);
      }

      if (realNode is LiteralNode)
      {
        return new LiteralNodeAdapter(realNode as LiteralNode);
      }

      if (realNode is NegateNode)
      {
        return new NegateNodeAdapter(realNode as NegateNode);
      }

      if (realNode is ArrayNode)
      {
        return new ArrayNodeAdapter(realNode as ArrayNode);
      }

      if (realNode is AddSubNode)
      {
        return new AddSubNodeAdapter(realNode as AddSubNode);
      }

      if (realNode is MulDivNode)
      {
        return new MulDivNodeAdapter(realNode as MulDivNode);
      }

      // A null node, or a node of any type not tested above, yields null, so the indexer also
      // returns null for such children.
      return null;
    }
  }
}
