using Agilent.N5467A.FrameworkApi;
using TestStepLib;

namespace Agilent.N5467A.FwAdapter1.Classes
{
    /// <summary>
    /// Wraps a Choice. Both properties read and write straight through to it, so a change made here
    /// shows up on the wrapped Choice.
    /// </summary>
    public class ChoiceAdapter: IFwChoiceAdapter
    {
        private readonly Choice mFwObject;

        public ChoiceAdapter(Choice fwObject)
        {
            mFwObject = fwObject;
        }

        /// <summary>
        /// Gets or sets the displayed value of the choice.
        /// </summary>
        /// <value>The displayed value of the choice.</value>
        public string Name { get { return mFwObject.Name; } set { mFwObject.Name = value; } }

        /// <summary>
        /// Gets or sets the value of the choice. For example, if the user should say 
        /// yes or no, the DisplayValue property might be set to "OK, include" or "No, do 
        /// not include," while the Value property might be set to "true" or "false."
        /// </summary>
        /// <value>The value of the choice.</value>
        public string Value { get { return mFwObject.Value; } set { mFwObject.Value = value; } }
    }
}
