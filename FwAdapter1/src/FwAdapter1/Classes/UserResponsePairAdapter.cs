/*
 * Wraps a UserMsg.UserResponsePair behind IFwUserResponsePairAdapter. Each property read forwards
 * to the pair held since construction, so the adapter reports that pair's current DialogResult and
 * Data.
 */
using System.Windows.Forms;
using Agilent.N5467A.FrameworkApi;
using AgtAppUtilClass;

namespace Agilent.N5467A.FwAdapter1.Classes
{
    public class UserResponsePairAdapter : IFwUserResponsePairAdapter
    {
        public UserResponsePairAdapter(UserMsg.UserResponsePair fwObject)
        {
            mFwObject = fwObject;
        }

        public DialogResult DialogResult
        {
            get { return mFwObject.DialogResult; }
        }

        public string Data
        {
            get { return mFwObject.Data; }
        }

        private readonly UserMsg.UserResponsePair mFwObject;
    }
}
