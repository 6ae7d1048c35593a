/*
 * Hosts the capture-to-media page inside a native window element and hands its lifetime and window
 * messages to AMCMethods. A page-switch notification that names this page as the new or old page
 * sets _isLoad. The next Loaded or Unloaded event consumes that flag, so each switch causes at
 * most one attach (hook messages, wait for a handle, send SwitchToPage) or one detach (unhook,
 * send ExitPage). While hooked, every host window message is forwarded unchanged to
 * AMCMethods.MessageHandler. The toolbar members report this page's default buttons and route
 * clicks to save commands or page navigation.
 */
using System;
using System.Windows;
using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageCaptureToMedia.xaml
    /// </summary>
    public partial class PageCaptureToMedia : IToolBarHelper
    {
        #region Fields

        /// <summary>
        /// Set by OnSwitchPage and cleared by the next Loaded or Unloaded handler. Load and unload
        /// events that no page switch has armed therefore do nothing.
        /// </summary>
        private bool _isLoad;

        #endregion Fields

        #region Properties

        public PageId PageId
        {
            get { return PageId.CaptureToMediaPage; }
        }

        #endregion Properties

        #region Constructors

        public PageCaptureToMedia()
        {
            InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Entering and leaving this page both set the same flag, and whichever of Loaded or
        /// Unloaded fires next decides what happens. A switch between two other pages leaves the
        /// flag untouched.
        /// </summary>
        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            if (args.NewPage == (int)PageId)
            {
                _isLoad = true;
            }
            else if (args.OldPage == (int)PageId)
            {
                _isLoad = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoad == true)
            {
                _isLoad = false;

                this.ControlHostElement.WndProcEvent += control_WndProcEvent;

                // SwitchToPage is sent with the host handle, so layout is forced repeatedly until
                // the element reports a non-zero handle.
                while (this.ControlHostElement.Handle == IntPtr.Zero)
                {
                    this.UpdateLayout();
                }

                AMCMethods.CommandHandler(AMCCommandId.SwitchToPage, this.ControlHostElement.Handle, (IntPtr)this.PageId);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_isLoad == true)
            {
                _isLoad = false;

                // Queued on the dispatcher, so unhooking and ExitPage run after the current
                // Unloaded handler has returned.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.ControlHostElement.WndProcEvent -= control_WndProcEvent;
                    AMCMethods.CommandHandler(AMCCommandId.ExitPage, (IntPtr)this.PageId, IntPtr.Zero);
                }));
            }
        }

        private void control_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }

        /// <summary>
        /// SaveAs and Back start shown and enabled, and Save starts shown but disabled. Every other
        /// button, Next included, is hidden.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true;
                    break;
                case ToolBarButtonId.Back:
                    isShow = true;
                    isEnable = true;
                    break;
                case ToolBarButtonId.Save:
                    isShow = true;
                    isEnable = false;
                    break;
                default:
                    isShow = false;
                    isEnable = false;
                    break;
            }
        }
        public void DoButtonClick(ToolBarButtonId buttonId)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Save:
                    AMCMethods.CommandHandler(Common.AMCCommandId.SaveFile, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(Common.AMCCommandId.SaveAsFile, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    break;

                case ToolBarButtonId.Back:
                    MainWindow.PreviousPage();
                    break;
            }
        }
        #endregion Methods
    }
}
