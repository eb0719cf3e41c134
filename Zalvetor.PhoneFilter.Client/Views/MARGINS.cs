using System.Runtime.InteropServices;

namespace Zalvetor.PhoneFilter.Client.Views
{
    /// <summary>
    /// The Win32 MARGINS structure that DwmExtendFrameIntoClientArea takes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MARGINS
    {
        public int cxLeftWidth;
        public int cxRightWidth;
        public int cyTopHeight;
        public int cyBottomHeight;
    }
}
