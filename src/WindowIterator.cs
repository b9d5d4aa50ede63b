/*
 * Finds the first top-level window whose title contains a text: FindWindow stores the text,
 * EnumWindows calls Report per window, and Report saves a match in handle and returns false to
 * stop.
 */
using System;
using System.Text;

public delegate bool CallBackPtr(int hwnd, int lParam);

namespace ValdaNex
{
    public class WindowIterator
    {
        /// <summary>
        /// Stays 0 when nothing matches; a reused instance keeps its earlier match.
        /// </summary>
        private int handle;
        private string captionPart;

        public bool Report(int handle, int lParam)
        {
            StringBuilder buff = new StringBuilder(256);

            if (Win32Lib.GetWindowText(handle, buff, buff.Capacity) > 0)
            {
                string s = buff.ToString();

                if (s.Contains(captionPart))
                {
                    this.handle = handle;
                    return false; // stop search
                }
            }

            return true; // continue search
        }

        public int FindWindow(string captionPart)
        {
            this.captionPart = captionPart;
            CallBackPtr callPtr = new CallBackPtr(Report);
            Win32Lib.EnumWindows(callPtr, 0);

            return handle;
        }
    }
}
