using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SelleVan.Common
{
    public delegate void WndProcHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

    /// <summary>
    /// Hosts a child window that the engine draws its page into.
    /// </summary>
    public class ControlHost : HwndHost
    {
        /// <summary>
        /// Raised for each message the child window receives.
        /// </summary>
        public event WndProcHandler WndProcEvent;

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            IntPtr hwnd = NativeMethods.CreateWindowEx(0, "static", string.Empty,
                NativeMethods.WS_CHILD | NativeMethods.WS_VISIBLE | NativeMethods.WS_CLIPCHILDREN,
                0, 0, (int)ActualWidth, (int)ActualHeight, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            NativeMethods.DestroyWindow(hwnd.Handle);
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            WndProcEvent?.Invoke(hwnd, msg, wParam, lParam);
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }
    }

    /// <summary>
    /// A toolbar button; its Content is its caption.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
