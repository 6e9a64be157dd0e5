using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PIG
{
    /// <summary>
    /// Extension helpers that reach a WPF window's Win32 handle to set its owner and clear caption
    /// button style bits.
    /// </summary>
    public static class RevitParentWindow
    {
        private const int GWL_STYLE = -16;              //constant for style changing
        private const int WS_MAXIMIZEBOX = 0x10000;    //hex constant for maximizing
        private const int WS_MINIMIZEBOX = 0x20000;    //hex constant for minimizing

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);    //method to get current window style

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);  //method to set max/min button

        public static void SetRevitAsParent(this Window window)
        {
            // Owner is set before reading Handle, so the window stays above the host main window
            // and closes or minimizes with it.
            var helper = new WindowInteropHelper(window)
            {
                Owner = Process.GetCurrentProcess().MainWindowHandle
            };
            // Handle is zero until the window's source exists, so these helpers belong after
            // SourceInitialized or Show, not in the constructor.
            IntPtr w_handle = helper.Handle;
            int current_style = GetWindowLong(w_handle, GWL_STYLE);      //get window style
            // Clearing both bits with AND NOT leaves every other style flag as it was.
            SetWindowLong(w_handle, GWL_STYLE, current_style & ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX));  //set attributes
        }

        /// <summary>
        /// Same style change as SetRevitAsParent but leaves the owner alone.
        /// </summary>
        public static void HideMinimizeMaximizeButton(this Window window)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);       //create windowhelper from window
            IntPtr w_handle = helper.Handle;
            int current_style = GetWindowLong(w_handle, GWL_STYLE);      //get window style
            SetWindowLong(w_handle, GWL_STYLE, current_style & ~(WS_MAXIMIZEBOX | WS_MINIMIZEBOX));  //set attributes
        }

        public static void HideMinimizeButton(this Window window)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);       //create windowhelper from window
            IntPtr w_handle = helper.Handle;
            int current_style = GetWindowLong(w_handle, GWL_STYLE);      //get window style
            // Only the minimize bit is cleared, so maximize stays available.
            SetWindowLong(w_handle, GWL_STYLE, current_style & ~(WS_MINIMIZEBOX));  //set attributes
        }
    }
}
