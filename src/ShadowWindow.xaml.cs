/*
 * A borderless companion window that draws a shadow around a target window and follows it.
 * `Show(target)` records the target. The `Loaded` handler then marks the shadow as a Win32 tool
 * window, subscribes to the target's move, size, close, state and activation events, and sets the
 * first placement. The shadow sits `ShadowThickness` outside the target, is hidden when the target
 * is maximized, follows minimize, and closes when the target closes. `CorrectZOrder` keeps it
 * directly below the target. `WindowExtensions` wraps Win32 `ShowWindow` and handle lookup, and
 * `DwmHelper` caches whether `dwmapi.dll` exports `DwmIsCompositionEnabled`.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using SelleVan.Common;
namespace SelleVan
{
    public partial class ShadowWindow : Window
    {
        /// <summary>
        /// Set only by `Show(Window)`. The `Loaded` handler dereferences it, so the window must be
        /// shown through that overload.
        /// </summary>
        private Window targetWindow;

        /// <summary>
        /// Margin added around the target on each side. With 9, 9, 11, 11, a target at (100, 100)
        /// sized 800×600 gives a shadow at (91, 91) sized 820×620.
        /// </summary>
        public Thickness ShadowThickness { get; set; }

        public ShadowWindow()
        {
            // Shadow的宽度
            this.ShadowThickness = new Thickness(9, 9, 11, 11);
            // Subscribed before `InitializeComponent`, so the handler is in place before the
            // window can load.
            this.Loaded += self_Loaded;
            InitializeComponent();
        }

        /// <summary>
        /// `new` hides `Window.Show` only for calls made through a `ShadowWindow` reference. A call
        /// through a `Window` reference skips this check.
        /// </summary>
        public new void Show()
        {
            if (targetWindow == null)
            {
                // 不允许不带参数显示ShadowWindow
                throw new System.InvalidOperationException(
                    "Please call Show with parameter (Window target)."
                );
            }

            base.Show();
        }

        public void Show(Window target)
        {
            targetWindow = target;

            // The target is stored before `base.Show`, because showing the window leads to the
            // `Loaded` handler, which uses the target.
            base.Show();

            // For window first show as maximized status handle animation error
            targetWindow_StateChanged(null, null);
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
        }

        protected override void OnActivated(System.EventArgs e)
        {
            // Activating the shadow hands activation to the target and then restacks the shadow
            // below it.
            if (targetWindow != null) 
            {
                targetWindow.Activate();
            }
            CorrectZOrder();
        }

        void self_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = this.GetHandle();
            int exStyle = NativeMethods.GetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE);
            // `WS_EX_TOOLWINDOW` keeps the shadow off the taskbar and out of the Alt+Tab list.
            NativeMethods.SetWindowLong(hwnd, NativeMethods.GWL_EXSTYLE, exStyle | NativeMethods.WS_EX_TOOLWINDOW);

            targetWindow.LocationChanged += target_LocationChanged;
            targetWindow.SizeChanged += target_SizeChanged;                         // size changed
            targetWindow.Closing += targetWindow_Closing;
            targetWindow.StateChanged += targetWindow_StateChanged;
            targetWindow.Activated += targetWindow_Activated;


            // The handlers ignore their arguments, so calling them with nulls sets the initial
            // position and size before the layout is made visible.
            target_LocationChanged(null, null);
            target_SizeChanged(null, null);
            LayoutRoot.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Not attached to the `Unloaded` event; it is called from the target's `Closing` handler
        /// to drop every target subscription.
        /// </summary>
        private void self_Unloaded()
        {
            if(targetWindow != null)
            {
                targetWindow.LocationChanged -= target_LocationChanged;
                targetWindow.SizeChanged -= target_SizeChanged;
                targetWindow.Closing -= targetWindow_Closing;
                targetWindow.StateChanged -= targetWindow_StateChanged;
                targetWindow.Activated -= targetWindow_Activated;
            }
        }

        void target_LocationChanged(object sender, EventArgs e)
        {
            NativeMethods.RECT rc;
            // `GetWindowRect` reports physical pixels, while `Left` and `Top` are in
            // device-independent units, so the corner is converted before the thickness is
            // subtracted.
            NativeMethods.GetWindowRect(new WindowInteropHelper(targetWindow).Handle, out rc);
            double left = NativeMethods.ConvertPixelToDIU(rc.Left);
            double top = NativeMethods.ConvertPixelToDIU(rc.Top);
            this.Left = left - this.ShadowThickness.Left;
            this.Top = top - this.ShadowThickness.Top;
        }

        void target_SizeChanged(
            object sender,  SizeChangedEventArgs e
        )
        {
            // Host程序窗口大小变化时，调整阴影窗口的尺寸

            double width = targetWindow.ActualWidth 
                        + ShadowThickness.Left + ShadowThickness.Right;
            double height = targetWindow.ActualHeight 
                        + ShadowThickness.Top + ShadowThickness.Bottom;

            // The size is computed in device-independent units, then converted to pixels for
            // `SetWindowPos`. The flags change only the size, leaving position, z-order and
            // activation alone.
            int pixelWidth = NativeMethods.ConvertDIUToPixel(width);
            int pixelHeight = NativeMethods.ConvertDIUToPixel(height);

            HwndSource shadowWindowHandle = 
                    (HwndSource)HwndSource.FromDependencyObject(this);
            // Before the shadow has a window handle there is no `HwndSource`, and the resize is
            // skipped.
            if (shadowWindowHandle != null)
            {
                NativeMethods.SetWindowPos(
                    shadowWindowHandle.Handle, IntPtr.Zero, 0, 0, 
                    pixelWidth, pixelHeight, 
                    NativeMethods.SWP_NOMOVE | NativeMethods.SWP_NOZORDER | 
                    NativeMethods.SWP_NOACTIVATE | NativeMethods.SWP_NOOWNERZORDER
                );
            }
        }

        void targetWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Host程序窗口正在关闭时，关闭阴影窗口
            if (!e.Cancel)
            {
                this.Closing -= targetWindow_Closing;
                self_Unloaded();
                this.Close();
            }
        }

        void targetWindow_StateChanged(object sender, EventArgs e)
        {
            // A maximized target fills the screen, so the shadow is hidden and made fully
            // transparent. Returning to Normal restores the opacity and shows it again.
            switch (targetWindow.WindowState)
            {
                case WindowState.Maximized:
                    this.ShowWindow(WindowExtensions.WindowShow.SW_HIDE);
                    this.Opacity = 0;
                    this.WindowState = WindowState.Normal;
                    break;

                case WindowState.Minimized:
                    this.WindowState = WindowState.Minimized;
                    this.Opacity = 0;
                    break;

                case WindowState.Normal:
                    this.WindowState = WindowState.Normal;
                    this.Opacity = 1;
                    this.ShowWindow(WindowExtensions.WindowShow.SW_SHOW);
                    break;
                // Any other state value triggers a trace failure and leaves the shadow unchanged.
                default:
                    System.Diagnostics.Trace.Fail("Unexpected window state");
                    break;
            }
        }

        public void CorrectZOrder() 
        {
            if (targetWindow == null)
                return;

            HwndSource targetHwndSource =
                    (HwndSource)HwndSource.FromDependencyObject(targetWindow);
            HwndSource hwndSource =
                    (HwndSource)HwndSource.FromDependencyObject(this);

            if (targetHwndSource != null && hwndSource != null) 
            {
                // Win32 `GetWindow` with 2 (`GW_HWNDNEXT`) returns the window just below the
                // target in z-order. If that is already the shadow, nothing needs to change.
                IntPtr ptrWndNext = NativeMethods.GetWindow(targetHwndSource.Handle, 2);
                if (ptrWndNext == hwndSource.Handle)
                    return;

                // Passing the target as the insert-after window places the shadow directly beneath
                // it without moving, resizing or activating it.
                NativeMethods.SetWindowPos(hwndSource.Handle, targetHwndSource.Handle, 0, 0, 0, 0,
                    NativeMethods.SWP_NOSIZE |
                    NativeMethods.SWP_NOMOVE |
                    NativeMethods.SWP_NOACTIVATE);
            }
        }

        void targetWindow_Activated(object sender, System.EventArgs e)
        {
            // Each time the target is activated it rises in z-order, so the shadow is restacked
            // under it.
            CorrectZOrder();
        }
    }

    public static class WindowExtensions
    {
        /// <summary>
        /// Win32 show commands.
        /// </summary>
        public enum WindowShow
        {
            SW_HIDE = 0,
            SW_SHOW = 5
        }

        public static void ShowWindow(this DependencyObject window, WindowShow cmdShow)
        {
            // Forwards to the int overload with the enum's Win32 value.
            ShowWindow(window, (int)cmdShow);
        }

        public static void ShowWindow(this DependencyObject window, int cmdShow)
        {
            //Attempts to get a handle to the window
            IntPtr hWnd = GetHandle(window);

            // A show request for a window that is already visible is skipped. Hide requests always
            // go through.
            if(cmdShow == NativeMethods.SW_SHOW && NativeMethods.IsWindowVisible(hWnd))
            {
                return;
            }

            NativeMethods.ShowWindow(hWnd, cmdShow);
        }

        
        /// <summary>
        /// Retrieves the window handle for any WPF dependancy object (Window, HHost, etc.)
        /// </summary>
        public static IntPtr GetHandle(this DependencyObject window)
        {
            // Get WPF elements presentation source (returns null if shutting down or uninitialized)
            PresentationSource source = PresentationSource.FromDependencyObject(window) as HwndSource;

            // If we have a source, cast it to its underlying type and get the handle
            if (source != null)
            {
                // The `as HwndSource` cast above makes `source` non-null only when it is an
                // `HwndSource`, so this cast cannot fail.
                return ((HwndSource)source).Handle;
            }
            else
            {
                System.Diagnostics.Trace.TraceWarning("unable to get window handle");
                return IntPtr.Zero;
            }
        }
    }

    public static class DwmHelper
    {
        /// <summary>
        /// Three-state cache: null means not yet checked. The static field makes the check run once
        /// per process.
        /// </summary>
        static bool? isDwmApiSupported = null;
        public static bool IsDwmApiSupported
        {
            get
            {
                if (isDwmApiSupported == null)
                {
                    // Set to false before probing, so a failed `LoadLibrary` leaves the cached
                    // answer false.
                    isDwmApiSupported = false;

                    IntPtr hmodule = NativeMethods.LoadLibrary("dwmapi.dll");
                    if (hmodule != IntPtr.Zero)
                    {
                        IntPtr proc = NativeMethods.GetProcAddress(hmodule, "DwmIsCompositionEnabled");
                        // load success at least on vista, loadlibrary only fail on xp
                        isDwmApiSupported = (proc != IntPtr.Zero);

                        NativeMethods.FreeLibrary(hmodule);
                        hmodule = IntPtr.Zero;
                    }
                }

                return isDwmApiSupported.Value;
            }
        }

        public static bool IsCompositionEnabled
        {
            get
            {
                // Checking support first keeps the `DwmIsCompositionEnabled` call from running
                // where `dwmapi.dll` or the export is missing. The state itself is queried again
                // on every read.
                if (IsDwmApiSupported)
                {
                    bool isEnabled;
                    NativeMethods.DwmIsCompositionEnabled(out isEnabled);
                    return isEnabled;
                }
                else
                    return false;
            }
        }
    }
}
