/*
 * Exposes fixed constants through IFwConstants: Mega is 1e6, and the timeout granularity is read
 * from UdaConsoleApplicationStep.
 */
using System;
using Agilent.N5467A.FrameworkApi;
using static Agilent.N5467A.FrameworkApi.Framework.Api.Singletons;

namespace Agilent.N5467A.FwAdapter1
{
    [Serializable]
    public class ConstantAdapters : IFwConstants
    {
        public double Mega { get { return 1e6; } }
        public int UdaConsoleApplicationStepTimeoutGranularity { get { return Steps.UdaConsoleApplicationStep.TimeoutGranularity; } }
    }
}
