/*
 * Embeds a native window in the record page and sends toolbar actions to AMCMethods. A page switch
 * that enters or leaves this page arms isLoad, and the next Loaded or Unloaded event clears it and
 * then registers or unregisters the host's handle through SwitchErrLogHwnd while attaching or
 * detaching the message forwarder. The toolbar starts with only SaveAs enabled, and Abort is wired
 * to the burn start/stop command.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageRecord.xaml
    /// </summary>
    public partial class PageRecord : UserControl, IToolBarHelper
    {
        /// <summary>
        /// Armed only by a page switch involving RecordPage, and cleared by the next Loaded or
        /// Unloaded handler, so each switch allows exactly one of them to act.
        /// </summary>
        private bool isLoad = false;

        public PageId PageId
        {
            get { return PageId.RecordPage; }
        }

        public PageRecord()
        {
            InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            if (args.NewPage == (Int32)this.PageId)
            {
                isLoad = true;
            }
            else if (args.OldPage == (Int32)this.PageId)
            {
                isLoad = true;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                isLoad = false;
                ControlHostElement.WndProcEvent += new WndProcHandler(control_WndProcEvent);
                // Repeats UpdateLayout until the hosted window exists, so SwitchErrLogHwnd never
                // receives a zero handle.
                while (ControlHostElement.Handle == IntPtr.Zero)
                {
                    this.UpdateLayout();
                }
                AMCMethods.CommandHandler(AMCCommandId.SwitchErrLogHwnd, ControlHostElement.Handle, (IntPtr)(Int32)PageId);        
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                isLoad = false;
                // Deferred through the dispatcher; it sends the page id first and zero second to
                // unregister, the reverse of the order used in Loaded.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ControlHostElement.WndProcEvent -= new WndProcHandler(control_WndProcEvent);
                    AMCMethods.CommandHandler(AMCCommandId.SwitchErrLogHwnd, (IntPtr)(Int32)PageId, IntPtr.Zero);        
                }));
            }
        }

        private void control_WndProcEvent(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam)
        {
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }

        // IToolBarHelper Methods
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out Boolean isShow, out Boolean isEnable)
        {
            // SaveAs starts enabled, Save and Abort start visible but disabled, and every other
            // button, Burn and Write included, is hidden.
            switch (buttonId)
            {
                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true;
                    break;
                case ToolBarButtonId.Save:
                case ToolBarButtonId.Abort:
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
                    AMCMethods.CommandHandler(AMCCommandId.SaveProject, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.SaveProjectAs, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.Abort:
                    // Abort sends the same StartStopBurn command that a running burn would use;
                    // this page does not check the burn state.
                    AMCMethods.CommandHandler(AMCCommandId.StartStopBurn, IntPtr.Zero, IntPtr.Zero);
                    break;
                // Burn and Write are hidden by default and do nothing when clicked on this page.
                case ToolBarButtonId.Burn:
                case ToolBarButtonId.Write:
                default:
                    break;
            }
        }
        // IToolBarHelper Methods -- End
    }
}
