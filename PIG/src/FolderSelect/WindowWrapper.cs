using System;

namespace PIG.FolderSelect
{
    /// <summary>
    /// Handels the HWND's
    /// </summary>
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Wraps a raw HWND as an IWin32Window so it can be passed as a Windows Forms dialog owner.
        /// The handle is not released here.
        /// </summary>
        private IntPtr _hwnd;
        /// <summary>
        /// Property to get to the window handle
        /// </summary>
        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="handle">The HWND to encapsulate.</param>
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }
    }
}
