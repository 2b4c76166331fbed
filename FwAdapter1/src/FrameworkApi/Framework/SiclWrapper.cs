using System;

namespace Agilent.N5467A.FrameworkApi.Framework
{
    /// <summary>
    /// A connection to an instrument, as the I/O manager hands it out.
    /// </summary>
    public class SiclWrapper
    {
        private readonly IFwSiclAdapter mRealSicl;

        public SiclWrapper(IFwSiclAdapter realSicl)
        {
            // Refused here so that RealSicl is never null for anyone holding a wrapper.
            if (realSicl == null)
            {
                throw new ArgumentNullException("realSicl");
            }
            mRealSicl = realSicl;
        }

        public IFwSiclAdapter RealSicl
        {
            get { return mRealSicl; }
        }
    }
}
