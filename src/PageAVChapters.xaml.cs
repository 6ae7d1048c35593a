using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageAVChapters.xaml
    /// </summary>
    public partial class PageAVChapters : UserControl, IToolBarHelper
    {
        // check whether the control is loaded
        private bool isLoad = false;

        /// <summary>
        /// Page id
        /// </summary>
        public PageId PageId { get { return PageId.AVChaptersPage; } }

        /// <summary>
        /// constructor
        /// </summary>
        public PageAVChapters()
        {
            InitializeComponent();

            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        #region Page Load/Unload & control handle message
        /// <summary>
        /// if come here, it must switch from other page or the current page switch other page.
        /// then need to load the current page.
        /// </summary>
        /// <param name="args"></param>
        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // isLoad is set both when this page is entered and when it is left, so the next Loaded
            // or Unloaded does its work once and then clears the flag.
            if (args.NewPage == (int)PageId)
            {
                isLoad = true;
                return;
            }

            if (args.OldPage == (int)PageId)
            {
                isLoad = true;
                return;
            }
        }

        /// <summary>
        /// Loaded events that do not follow a page switch, such as re-templating, do nothing
        /// because isLoad is false.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                isLoad = false;

                // regist message
                ControlHostElement.WndProcEvent += control_WndProcEvent;

                // Get avaiable handle from control host,wait for this because it may uninvaiable when just a little time elapse process 
                // when thread scheduling lead to 
                while (ControlHostElement.Handle == IntPtr.Zero)
                {
                    // Busy-waits on the UI thread until the native host window exists; if a handle
                    // never appears, this loop never ends.
                    this.UpdateLayout();
                }
                // The native side gets the host window handle and this page id so it can attach
                // its view to that window.
                AMCMethods.CommandHandler(AMCCommandId.ActivePage, ControlHostElement.Handle, new IntPtr((int)PageId));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                // Unregistering and deactivating are deferred to a later dispatcher turn so the
                // native side is not called back while it is waiting during main window close.
                isLoad = false;
                //To slove when close main window, don't recieve message from unmanaged code, unmanaged code will stuck on these function 
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // unregist message
                    ControlHostElement.WndProcEvent -= control_WndProcEvent;

                    // Deactivate passes the page id in wParam, while activate passes it in lParam.
                    AMCMethods.CommandHandler(AMCCommandId.DeactivePage, new IntPtr((int)PageId), IntPtr.Zero);
                }));        
            }
        }

        void control_WndProcEvent(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            AMCMethods.MessageHandler(hwnd, msg, wParam, lParam);
        }
        #endregion

        #region IToolBarHelper
        /// <summary>
        /// Buttons not listed here are hidden; undo, redo and save start disabled until the native
        /// side enables them.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.Undo:
                case ToolBarButtonId.Redo:
                case ToolBarButtonId.Save:
                    isShow = true;
                    isEnable = false; // disable undo, redo, save
                    break;
                case ToolBarButtonId.Next:
                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true; // enable next, save as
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
                    AMCMethods.CommandHandler(AMCCommandId.SaveChapter, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.SaveAsChapter, IntPtr.Zero, IntPtr.Zero);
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
                default:
                    break;
            }
        }
        #endregion
    }
}
