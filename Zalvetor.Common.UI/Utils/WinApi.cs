using System.Runtime.InteropServices;
using System.Windows;

namespace Zalvetor.Common.UI.Utils
{
    internal static class WinApi
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// The native call fills a POINT of two ints, so it stays private and the public wrapper
        /// converts the result to a WPF Point.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool NativeGetCursorPos(out POINT point);

        /// <summary>
        /// The cursor's position in screen coordinates.
        /// </summary>
        public static bool GetCursorPos(out Point point)
        {
            POINT nativePoint;
            bool result = NativeGetCursorPos(out nativePoint);
            // Point is assigned even when the call fails, so check the returned bool before using
            // it.
            point = new Point(nativePoint.X, nativePoint.Y);
            return result;
        }
    }
}
