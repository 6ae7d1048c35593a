/*
 * Hosts the export page, whose content is a native window embedded in ControlHostElement, and maps
 * toolbar buttons to export commands. A page-switch subscription arms isLoad whenever navigation
 * enters or leaves this page. The next Loaded either hooks the host's window messages and sends
 * NotifySwitchPage with the host handle; the next Unloaded unhooks them and sends NotifyLeavePage.
 * Window messages received in between are forwarded unchanged to AMCMethods.MessageHandler.
 */
using SelleVan.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SelleVan
{
    public partial class PageExport : System.Windows.Controls.UserControl, IToolBarHelper
    {
        public PageId PageId
        {
            get
            {
                return PageId.ExportPage;
            }
        }
        public PageExport()
        {
            AMCMethods.GetExportHWAOption();
            InitializeComponent();
            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // Entering or leaving this page arms one Loaded or Unloaded handling; switches between
            // other pages leave isLoad untouched.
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
                ControlHostElement.WndProcEvent += control_WndProcEvent;
                // Layout is forced repeatedly until the hosted window has a handle, because
                // NotifySwitchPage passes that handle.
                while (ControlHostElement.Handle == IntPtr.Zero)
                {
                    UpdateLayout();
                }
                AMCMethods.CommandHandler(AMCCommandId.NotifySwitchPage, ControlHostElement.Handle, (IntPtr)PageId);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                isLoad = false;
                // The unhook and the NotifyLeavePage command are deferred through the dispatcher
                // instead of running inside Unloaded.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ControlHostElement.WndProcEvent -= control_WndProcEvent;
                    AMCMethods.CommandHandler(AMCCommandId.NotifyLeavePage, (IntPtr)PageId, IntPtr.Zero);
                }));
            }
        }

        private void control_WndProcEvent(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam)
        {
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }

        #region IToolBarHelper Members

        /// <summary>
        /// Save is shown but disabled; SaveAs, StartExport and Back are shown and enabled; every
        /// other button, Abort included, is hidden and disabled.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Save:
                    isShow = true;
                    isEnable = false;
                    break;

                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true;
                    break;

                case ToolBarButtonId.StartExport:
                case ToolBarButtonId.Back:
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
                    AMCMethods.CommandHandler(AMCCommandId.SaveProject);
                    break;

                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.SaveAsProject);
                    break;

                case ToolBarButtonId.Back:
                    MainWindow.PreviousPage();
                    break;

                // Abort is still handled here even though GetButtonDefaultStatus hides it by
                // default.
                case ToolBarButtonId.Abort:
                    AMCMethods.CommandHandler(AMCCommandId.AbortExport);
                    break;

                // The long video query is asked only when at least one timeline is selected;
                // declining it cancels the export.
                case ToolBarButtonId.StartExport:
                    var title = AMCMethods.ExpressFunc.GetTitleInfo();
                    // A null SelectedTimelines list counts as no selection.
                    if (title.SelectedTimelines != null && title.SelectedTimelines.Count > 0)
                    {
                        if (!EditingUI.ContinueQueryHelper.GetQueryResult(EditingUI.QueryType.IgnoreLongVideoWarning))
                            return;
                    }

                    AMCMethods.CommandHandler(AMCCommandId.Export);
                    break;
            }
        }

        #endregion IToolBarHelper Members

        /// <summary>
        /// Set by OnSwitchPage and cleared by whichever of Loaded or Unloaded runs next.
        /// </summary>
        bool isLoad;
    }
}
