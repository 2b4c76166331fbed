/*
 * Adapts a LiteralNode to NodeAdapter, keeping a typed reference so ToString returns the wrapped
 * node's own text.
 */
using MathExpr;

namespace Agilent.N5467A.FwAdapter1.Classes
{
    public class LiteralNodeAdapter: NodeAdapter
    {
        private readonly LiteralNode mFwObject;

        public LiteralNodeAdapter(LiteralNode fwObject): base(fwObject)
        {
            mFwObject = fwObject;
        }

        public override string ToString()
        {
            return mFwObject.ToString();
        }

    }
}
