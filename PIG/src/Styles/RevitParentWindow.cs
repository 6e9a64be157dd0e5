/*
 * Win32 helpers that give a WPF window an owner and strip its minimize and maximize buttons.
 * SetRevitAsParent runs at construction and sets the owner to the current process's main window.
 * HideMinimizeMaximizeButton is meant for the Loaded event, when the native handle exists, so the
 * style change actually lands.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;


namespace PIG.Styles
{
    internal static class RevitParentWindow
    {
        [DllImport("user32.dll")]
        private static extern Int32 GetWindowLong(IntPtr hwnd, Int32 index);

        [DllImport("user32.dll")]
        private static extern Int32 SetWindowLong(IntPtr hwnd, Int32 index, int value);

        /// <summary>
        /// GWL_STYLE is the index of the window-style word; the two flags below are the
        /// caption-button bits cleared from it.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        public static void SetRevitAsParent(Window window)
        {
            // The owner is set through the interop helper because the owner is a native handle,
            // not a WPF Window object.
            WindowInteropHelper helper = new WindowInteropHelper(window)
            { Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle };

            // Reading Handle before Show yields a zero handle, so the style change may have no
            // effect; HideMinimizeMaximizeButton applies the same change again on Loaded.
            IntPtr hwnd = helper.Handle;
            int value = GetWindowLong(hwnd, GWL_STYLE);
            // ANDing with both complements clears just those two bits and keeps every other style
            // bit as read.
            SetWindowLong(hwnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }

        public static void HideMinimizeMaximizeButton(Window window)
        {
            WindowInteropHelper helper = new WindowInteropHelper(window);

            // Once the window is loaded this handle is non-zero, so the button bits are really
            // removed from the live window.
            IntPtr hwnd = helper.Handle;
            int value = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }
    }
}
