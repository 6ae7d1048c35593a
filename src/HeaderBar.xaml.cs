/*
 * Turns background-task messages, page switches and window-state changes into the header bar's
 * menu visibility and command availability, and supplies screen-point hit tests for the window
 * header. HandleMessage sets the exporting and burning flags from message parameters and then
 * calls UpdateHeaderBarCommands. That call makes every command whose availability depends on those
 * flags re-query the CanExecute delegates installed by RegisterHeaderBarCommands. The commands are
 * static CompositeCommand instances in HeaderBarCommands, and this control registers its own
 * handlers into them under its hash code.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using SelleVan.Common;
using Ellemex.License;
using SelleVan.EditingUI;
using System.Windows;
using System.Windows.Media;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for HeaderBar.xaml
    /// </summary>
    public partial class HeaderBar : UserControl
    {
        // record the export state
        private bool isExporting;
        // record the burning state
        private bool isBurning;

        /// <summary>
        /// constructor
        /// </summary>
        public HeaderBar()
        {
            InitializeComponent();

            // Must run after InitializeComponent so the CanExecute lambdas can read this
            // instance's flags. Until then, the shared static commands carry no handler from this
            // control.
            RegisterHeaderBarCommands();

            // The window is checked only once, at construction. If no main window exists yet,
            // IsMaximized is never updated by this handler.
            if (AppSolution.MainWindow != null)
                AppSolution.MainWindow.StateChanged += this.MainWindow_StateChanged;            
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // Only Maximized sets the flag, so Minimized and Normal both clear it.
            if (AppSolution.MainWindow.WindowState == System.Windows.WindowState.Maximized)
                this.MainWindowHeader.IsMaximized = true;
            else
                this.MainWindowHeader.IsMaximized = false;
        }

        #region message process
        /// <summary>
        /// Clears both flags without raising CanExecuteChanged, so bound menus keep their old
        /// enabled state until UpdateHeaderBarCommands is called.
        /// </summary>
        public void ResetState()
        {
            isExporting = false;
            isBurning = false;
        }

        /// <summary>
        /// Message ids compared against the msg argument of HandleMessage; only these five values
        /// change any state.
        /// </summary>
        const int WM_APP_BURNING = 0x0C39;
        const int WM_APP_EXPORTING = 0x0C3A;
        const int WM_APP_RECORDING_TO_HD = 0x0C3B;
        const int WM_APP_RECORDING_TO_MEDIA = 0x0C3C;
        const int WM_APP_SWITCHPAGE = 0x0C34;
        public void HandleMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WM_APP_BURNING:
                case WM_APP_RECORDING_TO_MEDIA:
                    // Any nonzero wParam counts as burning, so 0 gives false and 1 or 2 give true.
                    // Burning and recording to media share this one flag.
                    isBurning = ((int)wParam == 0) ? false : true; // 1 represent burning

                    if (isBurning)
                        menuRecordingFormatOptions.Visibility = Visibility.Collapsed;
                    else // restore it when burning finish
                    {
                        // When burning ends, the recording-format menu follows the same page rule
                        // as the switch-page case below: hidden on the export and both capture
                        // pages, shown elsewhere.
                        var pageid = MainWindow.GetCurrPage();
                        if (pageid == PageId.ExportPage || pageid == PageId.CaptureToHDPage || pageid == PageId.CaptureToMediaPage)
                            menuRecordingFormatOptions.Visibility = Visibility.Collapsed;
                        else
                            menuRecordingFormatOptions.Visibility = Visibility.Visible;
                    }

                    // Needed because the flag is a plain field. Without this raise, the UI would
                    // not re-query the CanExecute lambdas that read it.
                    UpdateHeaderBarCommands();
                    break;
                case WM_APP_EXPORTING:
                case WM_APP_RECORDING_TO_HD:
                    // Exporting and recording to hard disk share this flag. It gates only the Home
                    // and Burn Disc Image commands.
                    isExporting = ((int)wParam == 0) ? false : true; // 1 represent exporting
                    UpdateHeaderBarCommands();
                    break;
                case WM_APP_SWITCHPAGE:
                    // For this message, wParam carries a PageId as an int, so it is compared with
                    // each enum value cast to int. For example, wParam equal to
                    // (int)PageId.TimelinePage shows the timeline menu.
                    if ((int)wParam == (int)PageId.TimelinePage)
                        menuTimelineOptions.Visibility = Visibility.Visible;
                    else
                        menuTimelineOptions.Visibility = Visibility.Collapsed;

                    if ((int)wParam == (int)PageId.ExportPage || (int)wParam == (int)PageId.CaptureToHDPage || (int)wParam == (int)PageId.CaptureToMediaPage)
                        menuRecordingFormatOptions.Visibility = Visibility.Collapsed;
                    else
                        menuRecordingFormatOptions.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region override
        /// <summary>
        /// Marking the preview double-click handled when it lands on a MenuItem or Button, or
        /// inside one, also stops the bubbling MouseDoubleClick. Handlers further along the route
        /// that do not ask for handled events never see it.
        /// </summary>
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);

            if (e.Source is DependencyObject)
            {
                var obj = e.Source as DependencyObject;
                // Any source inside a menu item or button, such as its text, counts because the
                // search walks up from the source itself.
                if (obj.TryFindSelfOrAncestor<MenuItem>() != null)
                {
                    e.Handled = true;
                }
                else if (obj.TryFindSelfOrAncestor<Button>() != null)
                {
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region callback
        #region Mouse Position
        /// <summary>
        /// True only for a point inside the header but not over any button. For example, an empty
        /// area of the header gives true, while a point over a button inside it gives false.
        /// </summary>
        public static bool IsMouseOverWindowHeader(System.Windows.Point pt, object obj)
        {
            if (!IsMouseOverControl(pt, obj))
                return false;

            if (IsMouseOverButtons(pt, obj))
                return false;

            return true;
        }

        /// <summary>
        /// Only a Button under the point counts, so a hit on an empty part of a panel that
        /// contains buttons returns false.
        /// </summary>
        public static bool IsMouseOverButtons(System.Windows.Point pt, object obj)
        {
            // Returns false early when the point misses the whole control, so the child walk runs
            // only for hits.
            if (!IsMouseOverControl(pt, obj))
                return false;

            Visual visual = obj as Visual;
            if (visual == null)
                return false;

            // Depth-first walk of the visual tree that stops at the first Button under the point.
            int count = VisualTreeHelper.GetChildrenCount(visual);
            for (int i = 0; i < count; i++)
            {
                DependencyObject d = VisualTreeHelper.GetChild(visual, i);
                if (d is System.Windows.Controls.Button && IsMouseOverControl(pt, d))
                {
                    return true;
                }

                // Recurses into every child, including a Button the point missed, so nested
                // buttons at any depth are found.
                if (IsMouseOverButtons(pt, d))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The point is in screen coordinates. Any object that is not a Visual gives false.
        /// </summary>
        public static bool IsMouseOverControl(System.Windows.Point pt, object obj)
        {
            Visual visual = obj as Visual;
            if (visual == null)
                return false;

            // PointFromScreen maps the screen point into the visual's own coordinates. HitTest
            // returns null when no part of the visual or its descendants lies under it.
            HitTestResult hr = VisualTreeHelper.HitTest(visual, visual.PointFromScreen(pt));
            if (hr != null)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Menu
        private void MenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            // close current first
            AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);

            // Publishing the close event first means no modeless dialog stays open beside the
            // modal About box.
            Window message = new Ellemex.Framework.Wpf.UI.AboutBox();
            message.Owner = AppSolution.MainWindow;
            message.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Blocks until the About box is closed.
            message.ShowDialog();
        }

        private void MenuItem_Click_KeyboardShortcuts(object sender, RoutedEventArgs e)
        {
            AMCMethods.DialogHandler(AMCDialogId.ShowKeyShortCuts, IntPtr.Zero, IntPtr.Zero);
        }

        private void MenuItem_Click_DownloadContent(object sender, RoutedEventArgs e)
        {
            LicenseHelper.OpenWebLink(WebLinkId.Policy_URL_LaunchVisionDownloadContent);
        }

        private void MenuItem_Click_EllemexOnlineTutorials(object sender, RoutedEventArgs e)
        {
            LicenseHelper.OpenWebLink(WebLinkId.Wizard_URL_EllemexOnlineVersions);
        }

        private void MenuItem_Click_EllemexHelp(object sender, RoutedEventArgs e)
        {
            // Sends an F1 keystroke to the active window and waits until it is processed, so help
            // comes from whatever handles F1 there.
            System.Windows.Forms.SendKeys.SendWait("{F1}");
        }
        #endregion
        #endregion

        #region header bar command register
        // Registered UI commands
        private void RegisterHeaderBarCommands()
        {
            // Back to home
            HeaderBarCommands.HomeButtonCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        // switch from timline page, we should sync timeline to model
                        if (MainWindow.GetCurrPage() == PageId.EditingPage)
                        {
                            // A failed cast yields null, and the sync is skipped in that case.
                            PageEditing editingpage = MainWindow.GetPage(PageId.EditingPage) as PageEditing;
                            if (editingpage != null)
                                editingpage.SyncToTitle(false);
                        }

                        // The sync above must finish before this command runs, so the model holds
                        // the latest timeline edits. Home stays disabled while exporting or
                        // burning.
                        AMCMethods.CommandHandler(AMCCommandId.Backtohome, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => !isExporting && !isBurning)
                );

            // Tools -> Disc Info
            HeaderBarCommands.ToolsDiscInfoCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        AMCMethods.DialogHandler(AMCDialogId.ShowDiscInfo, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => !isBurning)
                );

            // Tools -> Erase Disc
            HeaderBarCommands.ToolsEraseDiscCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        AMCMethods.DialogHandler(AMCDialogId.ShowEraseDisc, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => !isBurning)
                );

            // Tools -> Finalize Disc
            HeaderBarCommands.ToolsFinalizeDiscCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        AMCMethods.DialogHandler(AMCDialogId.ShowFaDialog, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => !isBurning)
                );

            // Tools -> Make Cover
            HeaderBarCommands.ToolsMakeCoverCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        SelleVan.Common.GAnalyticsHelper.Instance.TrackEvent("Level 1", "Use Cover Designer", "General", "Home screen");

                        AMCMethods.DialogHandler(AMCDialogId.ShowCoverDesigner, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => true)
                );

            // Tools -> KwikMedia
            HeaderBarCommands.ToolsKwikMediaCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        AMCMethods.DialogHandler(AMCDialogId.ShowKwikMediaDialog, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => true)
                );

            // Tools -> ToolsBurnDiscImage
            HeaderBarCommands.ToolsBurnDiscImageCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        // we should sync timeline, or the media list may not sync to timeline, if switch from timeline page
                        if (MainWindow.GetCurrPage() == PageId.EditingPage)
                        {
                            PageEditing editingpage = MainWindow.GetPage(PageId.EditingPage) as PageEditing;
                            if (editingpage != null)
                                editingpage.SyncToTitle(false);
                        }

                        // The same editing-page sync as the Home command runs before this; it is
                        // disabled during exporting or burning.
                        AMCMethods.CommandHandler(AMCCommandId.BurnDiscImage, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => !isExporting && !isBurning)
                );

            // Options -> Application Settings
            HeaderBarCommands.OptionsAppSettingsCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        // close current first
                        AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);

                        ApplicationSettingDlg dlg = new ApplicationSettingDlg();
                        // Modal: the configuration notice below is sent only after the dialog
                        // closes, and whatever result the dialog returns is ignored.
                        dlg.ShowDialog();

                        (System.Windows.Application.Current.MainWindow as MainWindow).NotifyConfigurationChanged();
                    },
                    (param) => !isBurning)
                );

            // Options -> Recording format...
            HeaderBarCommands.OptionsRecordingFormatCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        AMCMethods.DialogHandler(AMCDialogId.ShowFormatDlg, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) =>
                    {
                        // Depends on the current page as well as the burning flag. It returns
                        // false on the export and both capture pages, so the menu is disabled
                        // there even when nothing is burning.
                        var pageid = MainWindow.GetCurrPage();
                        // don't support these page
                        if (pageid == PageId.ExportPage || pageid == PageId.CaptureToHDPage || pageid == PageId.CaptureToMediaPage)
                            return false;

                        return !isBurning;
                    })
                );

            // Help -> Keyboard Shortcuts...
            HeaderBarCommands.DisplayKeyShortcutsCommand.RegisterOnlyCommand(this.GetHashCode(),
                new DelegateCommand<object>(
                    (param) =>
                    {
                        AMCMethods.DialogHandler(AMCDialogId.ShowKeyShortCuts, IntPtr.Zero, IntPtr.Zero);
                    },
                    (param) => true)
                );
        }

        /// <summary>
        /// DisplayKeyShortcutsCommand is left out; its CanExecute is always true, so it has nothing
        /// to re-query.
        /// </summary>
        public void UpdateHeaderBarCommands()
        {
            HeaderBarCommands.HomeButtonCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsDiscInfoCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsEraseDiscCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsFinalizeDiscCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsMakeCoverCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsKwikMediaCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.ToolsBurnDiscImageCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.OptionsAppSettingsCommand.RaiseCanExecuteChanged();
            HeaderBarCommands.OptionsRecordingFormatCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }

    /// <summary>
    /// Static so the menu bindings and this control share single command instances for the whole
    /// application. Each field gets its handler from RegisterHeaderBarCommands.
    /// </summary>
    internal static class HeaderBarCommands
    {
        public static readonly CompositeCommand HomeButtonCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsEraseDiscCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsDiscInfoCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsFinalizeDiscCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsMakeCoverCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsKwikMediaCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsBurnDiscImageCommand = new CompositeCommand();
        public static readonly CompositeCommand OptionsAppSettingsCommand = new CompositeCommand();
        public static readonly CompositeCommand OptionsRecordingFormatCommand = new CompositeCommand();
        public static readonly CompositeCommand DisplayKeyShortcutsCommand = new CompositeCommand();
    }
}
