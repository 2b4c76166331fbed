/*
 * Hands framework IO connections to the adapter layer. Each access wraps the framework Sicl in a
 * new SiclAdapter inside a new SiclWrapper, so Scope returns a fresh wrapper on every read.
 */
using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;
using Agilent.N5467A.FwAdapter1.Classes;
using static AgilentATE.Framework.FW;
using AgtAppUtilClass;

namespace Agilent.N5467A.FwAdapter1.Singletons
{
    public class IoManagerAdapter : IFwIoManager
    {
        public SiclWrapper Scope
        {
            get
            {
                SiclAdapter siclAdapter = new SiclAdapter(IO.Scope);
                return new SiclWrapper(siclAdapter);
            }
        }

        /// <summary>
        /// Looks up the connection by name through the framework IO and wraps the result.
        /// </summary>
        public SiclWrapper GetConnection(string name)
        {
            Sicl s = IO.GetConnection(name);
            SiclAdapter siclAdapter = new SiclAdapter(s);
            return new SiclWrapper(siclAdapter);
            
        }
    }
}
