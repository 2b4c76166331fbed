using Agilent.N5467A.FrameworkApi;
using Agilent.N5467A.FrameworkApi.Framework;

namespace Agilent.N5467A.GeneratedAppCore
{
    public static class HostPlatformModel
    {
        /// <summary>
        /// The hardware profile the framework currently runs with.
        /// </summary>
        public static class CurrentProfile
        {
            /// <summary>
            /// The value an Infiniium instrument answers when it has no valid number.
            /// </summary>
            public const double NaN = 9.91E37;

            /// <summary>
            /// Each call forwards to the framework's hardware profile at call time; nothing is
            /// cached here.
            /// </summary>
            public static string MakeFileTransferScpiCommand_RequiresFsl14(IFwSiclAdapter siclAdapter)
            {
                return Api.Singletons.HardwareProfile.MakeFileTransferScpiCommand_RequiresFsl14(siclAdapter);
            }

            public static string MakeFileTransferDestinationPath_RequiresFsl14(IFwSiclAdapter siclAdapter)
            {
                return Api.Singletons.HardwareProfile.MakeFileTransferDestinationPath_RequiresFsl14(siclAdapter);
            }

            public static string MakeFileTransferScpiQuery_RequiresFsl16(IFwSiclAdapter siclAdapter)
            {
                return Api.Singletons.HardwareProfile.MakeFileTransferScpiQuery_RequiresFsl16(siclAdapter);
            }
        }
    }
}
