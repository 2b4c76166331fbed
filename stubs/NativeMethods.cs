// Stand-in for the two Windows user32 calls the adapter makes (not the real framework): here there are no
// console windows to minimise or bring forward, so each call does nothing and says so by returning false.
using System;

namespace Agilent.Infiniium
{
    /// <summary>
    /// Both calls do nothing and always return false, while the user32 calls of these names act on
    /// the window.
    /// </summary>
    public static class NativeMethods
    {
        public static bool ShowWindow(IntPtr windowHandle, int showCommand)
        {
            return false;
        }

        public static bool SetForegroundWindow(IntPtr windowHandle)
        {
            return false;
        }
    }
}
