using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.XPath;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using TestStepLib.Steps;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    /// <summary>
    /// This class captures most of the methods needed to serialize the widget
    /// to disk and back again.  This class should not need customizing.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UdaPauseStep : TestStep, IUdaPauseStep
    {
        #region Constructors

        public UdaPauseStep()
        {
        }

        public UdaPauseStep(IXPathNavigable xmlImplementation)
        {
        }
        #endregion

        /// <summary>
        /// Lets TestExec execute this step.
        /// </summary>
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        public override bool ImplementPerformStep()
        {
            // Button1 makes OK, which resumes the test, the default choice.
            var result = Api.StaticMethods.Ask("Test paused.\n\nPress OK to resume or Cancel to abort",
                                               "Continue?", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1);

            // Only Cancel aborts; any other dialog result lets the test resume.
            if (result == DialogResult.Cancel)
            {
                // Cancel aborts the whole test by throwing, not by returning false from this step.
                throw new AgtAppUtilClass.Utilities.UserCancelledTestException();
            }

            return true;
        }
    }
}
