/*
 * Presents a framework MathExpr.FxNode through the IFwFxNode interface, reading every answer from
 * the wrapped node and converting its function enum and its child nodes into adapter-side types.
 */
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.FwAdapter1.Classes
{
    public class FxNodeAdapter : NodeAdapter, IFwFxNode
    {
        private readonly MathExpr.FxNode mFwObject;

        public FxNodeAdapter(MathExpr.FxNode fwObject)
            : base(fwObject)
        {
            mFwObject = fwObject;
        }

        #region Implementation Specific To This Node
        public FxType Fx
        {
            get
            { 
                // The framework enum is mapped to FxType on every read; nothing is cached here.
                return EnumConverters.ToUdaType(mFwObject.Fx);
            }
        }

        public string Name
        {
            get
            {
                return mFwObject.Name;
            }
        }
        #endregion

        #region Standard Node Stuff

        public override string ToString()
        {
            return mFwObject.ToString();
        }

        public override IFwNode this[int idx]
        {
            get
            {
                MathExpr.Node fwNode = mFwObject[idx];
                // Each child comes back wrapped by NodeAdapter.MakeNode rather than as the raw
                // framework node.
                return NodeAdapter.MakeNode(fwNode);
            }
        }
        #endregion
    }
}
