/*
 * Defines a test step that ends execution by throwing. AbortRun chooses between ending the whole
 * run and ending the current test. Message substitutes variables each time it is read, while the
 * raw text is stored.
 */
using System.Security.Permissions;
using System.Xml.XPath;
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.GeneratedAppCore;
using TestStepLib.Steps;
using TestStepLib.Utility;

namespace Agilent.N5467A.FwAdapter1.Steps
{
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
	public class UdaAbortStep: TestStep, IUdaAbortStep
    {
        private string mMessage;

        public UdaAbortStep()
        {
        }

        /// <summary>
        /// Restores AbortRun and Message from the saved XML.
        /// </summary>
        public UdaAbortStep(IXPathNavigable xmlImplementation)
        {
            Utils.SetPropertiesFromXmlImplementation(this, xmlImplementation);
        }

        public bool AbortRun { get; set; }

        /// <summary>
        /// The stored text keeps its variable references, and substitution uses the evaluator's
        /// current values on each read.
        /// </summary>
        public string Message {get { return FrameworkApi.Framework.Api.Singletons.Evaluator.SubstituteVars(mMessage); } set { mMessage = value; } }

        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)] 
		public override bool ImplementPerformStep()
        {
            // True throws AbortRunException; false falls through to AbortTestException, so this
            // step never returns normally.
            if (AbortRun)
                throw new TestStepLib.Test.AbortRunException(Message);
            
            throw new TestStepLib.Test.AbortTestException(Message);
        }
    }
}
