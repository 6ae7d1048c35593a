/*
 * Hosts a native window for the preview page, using the same activation handshake as the authoring
 * page. A page-switch event arms isLoad; the next Loaded hooks window messages, waits for a handle
 * and announces the page, and the next Unloaded queues the unhook and the inactive notification.
 * Unlike authoring, this page hides Undo and Redo and ignores clicks on them.
 */
using System;
using System.Windows.Controls;
using SelleVan.Common;
using System.Windows;


namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PagePreview.xaml
    /// </summary>
    public partial class PagePreview : UserControl, IToolBarHelper
    {
        /// <summary>
        /// Set by a page switch involving this page and cleared by whichever of Loaded or Unloaded
        /// runs next.
        /// </summary>
        private bool isLoad;
        public PageId PageId
        {
            get
            {
                return PageId.PreviewPage;
            }
        }

        public PagePreview()
        {
            InitializeComponent();

            // Subscribed once, in the constructor, for the control's lifetime.
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(this.OnSwitchPage);
        }

        /// <summary>
        /// Switch page notification
        /// </summary>
        /// <param name="args"></param>
        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // Both entering and leaving this page arm the flag.
            if (args.NewPage == (int)PageId)
            {
                isLoad = true;
            }
            else if (args.OldPage == (int)PageId)
            {
                isLoad = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                isLoad = false;
                // hook nctrl event
                ControlHostElement.WndProcEvent += new WndProcHandler(control_WndProcEvent);

                // Layout is forced until the host window exists, so the active notification
                // carries a real handle.
                while (ControlHostElement.Handle == System.IntPtr.Zero)
                {
                    this.UpdateLayout();
                }

                // Initialize window then call this method.
                AMCMethods.CommandHandler(AMCCommandId.NotifyPageActiveCommand, ControlHostElement.Handle,
                    (IntPtr)PageId);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

            if (isLoad)
            {
                isLoad = false;
                // Unhooking and the inactive notification are deferred to a later dispatcher pass.
                this.Dispatcher.BeginInvoke(new Action(delegate()
                {
                    // unhook nctrl event
                    ControlHostElement.WndProcEvent -= new WndProcHandler(control_WndProcEvent);

                    AMCMethods.CommandHandler(AMCCommandId.NotifyPageInActiveCommand, (IntPtr)PageId, System.IntPtr.Zero);
                }));
            }
        }

        void control_WndProcEvent(System.IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // Each host window message is passed straight to the native message handler.
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }

        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            // SaveAs, Back and Next start enabled and Save is shown disabled; Undo, Redo and every
            // other button fall to the default case and are hidden.
            switch (buttonId)
            {

                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true;
                    break;
                case ToolBarButtonId.Back:
                case ToolBarButtonId.Next:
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
                    AMCMethods.CommandHandler(AMCCommandId.AMC_SAVE_PROJECT_COMMAND, IntPtr.Zero, IntPtr.Zero);

                    break;
                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.AMC_SAVEAS_PROJECT_COMMAND, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.Back:
                    MainWindow.PreviousPage();
                    break;
                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    break;

                // Undo and Redo do nothing on this page, in line with their hidden default state.
                case ToolBarButtonId.Undo:
                case ToolBarButtonId.Redo:
                default:
                    break;
            }
        }
    }
}
