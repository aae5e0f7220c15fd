/*
 * Declares the DWM margin structure and the DwmApi.dll call that extends a window's frame into its
 * client area by those four margins, in pixels.
 */
using System;
using System.Runtime.InteropServices;

namespace OutlookContactsParser
{
    public class NonClientRegionAPI
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        [DllImport("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(
            IntPtr hwnd,
            ref MARGINS pMarInset);
    }
}
