/*
 * Embeds a native window in the record setup page and turns toolbar buttons into AMCMethods
 * commands or page moves. A page switch that enters or leaves this page arms isLoad, and the next
 * Loaded or Unloaded event clears it and then registers or unregisters the host's handle through
 * SwitchErrLogHwnd and attaches or detaches the message forwarder. Back and SaveAs start enabled.
 * Burn and Write move forward, and DiscFormat logs analytics and then opens a format dialog if the
 * native side accepts the switch.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageRecordSetup.xaml
    /// </summary>
    public partial class PageRecordSetup : UserControl, IToolBarHelper
    {
        /// <summary>
        /// Set by any page switch whose new or old page is RecordSetupPage; the next Loaded or
        /// Unloaded handler clears it and does the setup or teardown.
        /// </summary>
        private bool isLoad = false;

        public PageId PageId
        {
            get { return PageId.RecordSetupPage; }
        }

        public PageRecordSetup()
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
                // Loops over UpdateLayout until the host window has a handle, so the registration
                // below always passes a non-zero handle.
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
                // Runs later on the dispatcher, sending the page id first and zero second so the
                // native side can drop this page's handle.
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
            // Back and SaveAs start enabled, Save starts visible but disabled, and DiscFormat and
            // every other button start hidden.
            switch (buttonId)
            {
                case ToolBarButtonId.Back:
                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true;
                    break;
                case ToolBarButtonId.Save:
                    isShow = true;
                    isEnable = false;
                    break;
                case ToolBarButtonId.DiscFormat:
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
                // Back and forward moves go through MainWindow and not through AMCMethods, so they
                // need no native command.
                case ToolBarButtonId.Back:
                    MainWindow.PreviousPage();
                    break;
                // Both burn buttons only move to the next page; the burn itself is started on that
                // page.
                case ToolBarButtonId.Burn:
                case ToolBarButtonId.Write:
                    MainWindow.NextPage();
                    break;
                case ToolBarButtonId.DiscFormat:
                    // Analytics event - Change disc format in Burn screen
                    GAnalyticsHelper.Instance.TrackEvent("Level 4", "Change disc format in Burn screen", "Change disc format", "Burning screen");
                    // Two analytics events are sent before the native command, so the click is
                    // recorded even when the switch is refused below.
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Change disc format", "General", "Burning screen");
                    // If the native side refuses the format switch, the method returns and no
                    // dialog is shown.
                    if (!AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, IntPtr.Zero, IntPtr.Zero))
                        return;
                    // The dialog opens modally with the SwitchDiscFormat type, so DoButtonClick
                    // does not return until it is closed.
                    DiscFormatSelectionDlg disclibdlg = new DiscFormatSelectionDlg(DiscFormatDlgType.SwitchDiscFormat);
                    disclibdlg.ShowDialog();
                    break;
                case ToolBarButtonId.Next:
                case ToolBarButtonId.Abort:
                case ToolBarButtonId.Export:
                case ToolBarButtonId.StartExport:
                default:
                    break;
            }
        }
        // IToolBarHelper Methods -- End
    }
}
