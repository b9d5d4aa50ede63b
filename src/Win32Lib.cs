/*
 * Declares User32 functions called through P/Invoke to find top-level windows by class or title,
 * read window titles and bring a window to the foreground, with window handles passed as int.
 */
using System.Runtime.InteropServices;

namespace ValdaNex
{
    /// <summary>
    ///  This class contains all the Win32 API required to handle Windows
    ///  functions.
    /// </summary>
    internal class Win32Lib
    {
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessageA(int hwnd, int wMsg, int wParam, int lParam);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int BringWindowToTop(int hwnd);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SetForegroundWindow(int hwnd);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SetActiveWindow(int hwnd);

        /// <summary>
        /// count is the buffer size in characters; the return is the number of characters copied, 0
        /// for an empty title or a failed call.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(int hwnd, System.Text.StringBuilder text, int count);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int EnumWindows(CallBackPtr callPtr, int lPar);
    }
}
