/*
 * Brings every running process with a given name to the front through user32: its main window is
 * restored if minimized, then activated.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Rallato.Common.Helpers
{
    public static class ProcessHelper
    {
        /// <summary>
        /// The Win32 ShowWindow command that restores a minimized or maximized window to its normal
        /// size.
        /// </summary>
        private const int SW_RESTORE = 9;

        [DllImport("user32")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Restores and activates the main window of every running process of that name.
        /// </summary>
        public static void BringWindowToFrontByName(string processName)
        {
            foreach (Process p in Process.GetProcessesByName(processName))
            {
                IntPtr hWnd = p.MainWindowHandle;
                // Processes without a main window report a zero handle and are skipped.
                if (hWnd != IntPtr.Zero)
                {
                    ShowWindow(hWnd, SW_RESTORE);
                    SetForegroundWindow(hWnd);
                }
            }
        }
    }
}
