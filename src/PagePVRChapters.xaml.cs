/*
 * Embeds a native window in this WPF page and sends the chapters page's toolbar actions to
 * AMCMethods. OnSwitchPage arms isLoad when a page switch enters or leaves this page. The next
 * Loaded or Unloaded event clears the flag and either registers the host's handle with
 * SwitchErrLogHwnd and attaches the message forwarder, or undoes both. GetButtonDefaultStatus sets
 * the toolbar's starting state, and DoButtonClick maps each button to a command or a page move.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PagePVRChapters.xaml
    /// </summary>
    public partial class PagePVRChapters : UserControl, IToolBarHelper
    {
        /// <summary>
        /// Set by OnSwitchPage and cleared by the next Loaded or Unloaded handler that runs, so a
        /// load or unload with no matching page switch does nothing.
        /// </summary>
        private bool isLoad = false;

        public PageId PageId
        {
            get { return PageId.PVRChaptersPage; }
        }

        public PagePVRChapters()
        {
            InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // Both branches arm the same flag, so whether Loaded or Unloaded acts depends only on
            // which event WPF raises next.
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
            if(isLoad)
            {
                isLoad = false;
                ControlHostElement.WndProcEvent += new WndProcHandler(control_WndProcEvent);
                // Forces layout again and again until the host has created its window, so the
                // handle sent below is never zero.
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
                // The unregistration is queued on the dispatcher instead of running inside
                // Unloaded, and it puts the page id first and zero second, the opposite slots from
                // the registration call.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A new delegate over the same target and method compares equal, so this
                    // removes the handler added in Loaded.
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
            // Undo, Redo and Save start visible but disabled, while Next and SaveAs start enabled;
            // any other button, Back included, is hidden.
            switch (buttonId)
            {
                case ToolBarButtonId.Undo:
                case ToolBarButtonId.Redo:
                case ToolBarButtonId.Save:
                    isShow = true;
                    isEnable = false;
                    break;
                case ToolBarButtonId.Next:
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
                case ToolBarButtonId.Undo:
                    AMCMethods.CommandHandler(AMCCommandId.Undo, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.Redo:
                    AMCMethods.CommandHandler(AMCCommandId.Redo, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    break;
                // Back is hidden by default, and clicking it does nothing here.
                case ToolBarButtonId.Back:
                default:
                    break;
            }
        }
    }
}
