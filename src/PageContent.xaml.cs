/*
 * Hosts the content page in a native window element whose lifetime and window messages go to
 * AMCMethods. OnSwitchPage sets _isLoad when this page is entered or left. The next Loaded handler
 * consumes the flag to hook window messages, wait for a window handle and send SwitchToPage. If
 * Unloaded fires first instead, it consumes the flag, unhooks and sends ExitPage. The toolbar
 * members set the default button states and turn clicks into AMCMethods commands, page navigation
 * or a disc-format change.
 */
using SelleVan.Common;
using System;
using System.Windows;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageContent.xaml
    /// </summary>
    public partial class PageContent : IToolBarHelper
    {
        #region Fields

        /// <summary>
        /// Armed by a page switch and cleared by whichever of Loaded or Unloaded runs next, so only
        /// switch-driven loads and unloads act.
        /// </summary>
        private bool _isLoad;

        #endregion Fields

        #region Properties

        public PageId PageId
        {
            get { return PageId.ContentPage; }
        }

        #endregion Properties

        #region Constructors

        public PageContent()
        {
            InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Both directions set the flag, because the following Loaded or Unloaded event itself
        /// tells whether the page is being shown or hidden.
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

                // The hosted window's handle does not exist until layout has run, and SwitchToPage
                // needs it. Layout is therefore forced until the handle is non-zero.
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

                // Deferred through the dispatcher, so unhooking messages and sending ExitPage
                // happen after the unload handler has finished.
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
        /// Undo, Redo, Save and Export start shown but disabled, while SaveAs starts shown and
        /// enabled. Any other button, including Next and DiscFormat, is hidden.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Undo:
                case ToolBarButtonId.Redo:
                case ToolBarButtonId.Save:
                case ToolBarButtonId.Export:
                    isShow = true;
                    isEnable = false;
                    break;
                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true;
                    break;
                default:
                    isShow = false;
                    isEnable = false;
                    break;
            }
        }

        /// <summary>
        /// Export, Save, SaveAs, Undo and Redo each map to the AMCMethods command of the same kind
        /// with zero arguments. Next advances the main window, and unlisted buttons are ignored.
        /// </summary>
        public void DoButtonClick(ToolBarButtonId buttonId)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Export:
                    AMCMethods.CommandHandler(Common.AMCCommandId.Export, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.Save:
                    AMCMethods.CommandHandler(Common.AMCCommandId.SaveFile, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(Common.AMCCommandId.SaveAsFile, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.Undo:
                    AMCMethods.CommandHandler(Common.AMCCommandId.Undo, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.Redo:
                    AMCMethods.CommandHandler(Common.AMCCommandId.Redo, IntPtr.Zero, IntPtr.Zero);
                    break;

                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    break;
                case ToolBarButtonId.DiscFormat:
                    {
                        // Both analytics events are recorded before the eject is attempted, so
                        // they are logged even when ejecting fails.
                        GAnalyticsHelper.Instance.TrackEvent("Level 4", "Change disc format in Content screen", "Change disc format", "Content screen");
                        GAnalyticsHelper.Instance.TrackEvent("Level 3", "Change disc format", "General", "Content screen");

                        // A false result from EjectDisc ends the click without showing the dialog.
                        // Otherwise a modal dialog in switch-format mode opens and blocks until it
                        // is closed.
                        if (!AMCMethods.CommandHandler(AMCCommandId.EjectDisc, IntPtr.Zero, IntPtr.Zero))
                            return;
                        DiscFormatSelectionDlg discFormatDlg = new DiscFormatSelectionDlg(DiscFormatDlgType.SwitchDiscFormat);
                        discFormatDlg.ShowDialog();
                    }
                    break;
            }
        }

        #endregion Methods
    }
}
