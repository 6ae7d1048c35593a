using System;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for PageCaptureToHD.xaml
    /// </summary>
    public partial class PageCaptureToHD : UserControl, IToolBarHelper
    {
        // check whether the control is loaded
        private bool isLoad = false;

        /// <summary>
        /// Page id
        /// </summary>
        public PageId PageId { get { return PageId.CaptureToHDPage; } }

        /// <summary>
        /// constructor
        /// </summary>
        public PageCaptureToHD()
        {
            InitializeComponent();

            AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(OnSwitchPage);
        }

        #region Page Load/Unload
        /// <summary>
        /// if come here, it must switch from other page or the current page switch other page.
        /// then need to load the current page.
        /// </summary>
        /// <param name="args"></param>
        private void OnSwitchPage(NotifySwitchPageEventArgs args)
        {
            // Set on entering or leaving this page, so the following Loaded or Unloaded runs once
            // and then clears the flag.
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
        /// This is wired to the outer Border, so the host's handle may not exist yet; the loop
        /// below waits for it.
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
                    // Spins on the UI thread until the native host window is created; this never
                    // returns if no handle appears.
                    this.UpdateLayout();
                }
                AMCMethods.CommandHandler(AMCCommandId.ActivePage, ControlHostElement.Handle, new IntPtr((int)PageId));
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (isLoad)
            {
                // Deferred so the native side is not re-entered while it is blocked during main
                // window close.
                isLoad = false;
                //To slove when close main window, don't recieve message from unmanaged code, unmanaged code will stuck on these function 
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // unregist message
                    ControlHostElement.WndProcEvent -= control_WndProcEvent;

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
        /// Next has no default entry here, so it stays hidden unless something else shows it, even
        /// though DoButtonClick handles it.
        /// </summary>
        public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
        {
            switch (buttonId)
            {
                case ToolBarButtonId.SaveAs:
                    isShow = true;
                    isEnable = true; // enable save as
                    break;
                case ToolBarButtonId.Back:
                    isShow = true;
                    isEnable = true; 
                    break;
                case ToolBarButtonId.Save:
                    isShow = true;
                    isEnable = false; // disable save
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
                    // Capture to HD sends the chapter save commands too, so the native side
                    // decides what to save for the active page.
                    AMCMethods.CommandHandler(AMCCommandId.SaveChapter, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.SaveAs:
                    AMCMethods.CommandHandler(AMCCommandId.SaveAsChapter, IntPtr.Zero, IntPtr.Zero);
                    break;
                case ToolBarButtonId.Next:
                    MainWindow.NextPage();
                    break;
                case ToolBarButtonId.Back:
                    MainWindow.PreviousPage();
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
