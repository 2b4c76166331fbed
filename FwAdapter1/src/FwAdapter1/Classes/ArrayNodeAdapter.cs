/*
 * Wraps a framework math-expression array node, passing it to the NodeAdapter base and delegating
 * ToString to it.
 */
namespace Agilent.N5467A.FwAdapter1.Classes
{
	public class ArrayNodeAdapter : NodeAdapter
	{
		private readonly MathExpr.ArrayNode mFwObject;

		public ArrayNodeAdapter(MathExpr.ArrayNode fwObject) : base(fwObject)
		{
			this.mFwObject = fwObject;
		}

		public override string ToString()
		{
			return this.mFwObject.ToString();
		}
	}
}
