/*
 * Hosts the application's borderless main window and switches its pages, routing native window
 * messages from the host process to page changes, title updates, tray hiding, auto-save and
 * file-opening requests. The constructor builds one instance of each page into the pages
 * dictionary, and the static SwitchPage, GetPage, GetCurrPage and GetLastPage reach that
 * dictionary through Application.Current.MainWindow. WindowProc is hooked in OnSourceInitialized,
 * before Loaded runs, and passes every message it doesn't return early on to the header bar, tool
 * bar and AMCMethods. Window_Loaded decides which project to auto-load from the exit-normal flag
 * and auto-save settings, then starts the project auto-saver. OnClosing asks AMCMethods whether
 * exit may go ahead and saves the window placement that RestoreWindowPlacement reads on the next
 * start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Interop;
using System.IO;
using Microsoft.Win32;

using SelleVan.NVResources;
using SelleVan.Common;
using SelleVan.EditingUI;

using System.Runtime.InteropServices;
using System.ComponentModel;
using SelleVan.AssetsManager;

namespace SelleVan
{
    public partial class MainWindow :Window
    {
        /// <summary>
        /// Hit-test widths in screen pixels, used by OnNcHitTest: corners are CORNER_SIZE deep on
        /// both axes and checked before the BORDER_SIZE edge bands.
        /// </summary>
        private const int BORDER_SIZE = 5;
        private const int CORNER_SIZE = 10;

        /// <summary>
        /// switch to page by send message
        /// wParam is new page
        /// </summary>
        private const int WM_SWITCHPAGE = 0x0C34;

        /// <summary>
        /// update window title by trigger from DLL
        /// wParam is project title
        /// lParam is project file name
        /// </summary>
        private const int WM_UPDATETITLE = 0x0C35;

        /// <summary>
        /// close/shutdown application with no conditions
        /// </summary>
        private const int WM_APPEXIT = 0x0C36;

        /// <summary>
        /// reset the start page menu
        /// </summary>
        private const int WM_RESETSTARTMENU = 0x0C37;

        /// <summary>
        /// ellemex api lib is initialized successfully
        /// </summary>
        private const int WM_NEROAPIINITED = 0x0C38;

        /// <summary>
        /// hide window to system tray, using tray icon to restore window
        /// </summary>
        private const int WM_HIDE_IN_TRAY = 0x0C3D;

        /// <summary>
        /// restore window to show from system tray
        /// </summary>
        private const int WM_RESTORE_FROM_TRAY = 0x0C3E;

        /// <summary>
        /// workflow return to app for recently open project
        /// </summary>
        private const int WM_RECENT_PROJECT = 0x0C3F;

        /// <summary>
        /// wParam and lParam are both Unicode string pointers, passed on to the auto-saver's
        /// NewProjectSaved.
        /// </summary>
        private const int WM_NEWAUTOSAVEPROJECT = 0x0C40;

        /// <summary>
        /// Sets the configuration's exit-normal flag and saves it, so the next start won't offer
        /// the auto-saved project.
        /// </summary>
        private const int WM_PRE_SHUTDOWN_PC = 0X0C41;

        /// <summary>
        /// Only acted on while the editing page is current: syncs it to its title and clears the
        /// preview selection.
        /// </summary>
        private const int WM_SYNCTOTITLE = 0X0C42;

        /// <summary>
        /// wParam is a Unicode path handed to the start page's drop-zone handler.
        /// </summary>
        private const int WM_OPEN_MEDIAFILE_EXTERNALLY = 0x0C43;

        /// <summary>
        /// wParam is a Unicode list of file names separated by CR/LF, handled the same way as the
        /// command-line file list in Window_Loaded.
        /// </summary>
        private const int WM_MAKEMOVIE_EXTERNALLY = 0x0C44;

        /// <summary>
        /// WM_DEVICECHANGE wParam values; any other device event is ignored by WindowProc when the
        /// start page is current.
        /// </summary>
        private const uint DBT_DEVICEARRIVAL = 0x8000;
        private const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Set in OnSourceInitialized; it is the source that WindowProc is attached to.
        /// </summary>
        private HwndSource messageSource = null;
        /// <summary>
        /// Only exists while DWM composition is on (Vista or later); null otherwise, and recreated
        /// or closed by OnDwmCompositionChanged.
        /// </summary>
        private ShadowWindow shadowWindow;

        /// <summary>
        /// lastPage is updated by SwitchPage only when a page was already current, so it keeps its
        /// default until the second switch.
        /// </summary>
        private PageId lastPage;
        private PageId currentPage;
        /// <summary>
        /// Recorded from the first WM_SWITCHPAGE; if that message arrives before Loaded,
        /// Window_Loaded doesn't force the start page.
        /// </summary>
        private PageId startupPage;

        /// <summary>
        /// One long-lived instance per PageId, filled once by CreatePages; pages are moved in and
        /// out of the two border hosts instead of being recreated.
        /// </summary>
        private Dictionary<PageId, UIElement> pages = new Dictionary<PageId, UIElement>(10);

        /// <summary>
        /// Started in Window_Loaded and NotifyConfigurationChanged when auto-save is on, and
        /// stopped on unload.
        /// </summary>
        private ProjectAutoSaver _projectAutoSaver = new ProjectAutoSaver();

        /// <summary>
        /// DataContext is the window itself, so XAML bindings such as ProjectTitle resolve against
        /// this class.
        /// </summary>
        public MainWindow()
        {
            this.DataContext = this;
            InitializeComponent();

            // When the application has failed to start, construction stops here: no placement
            // restore, no Loaded/Unloaded/SizeChanged handlers and an empty pages dictionary.
            if ((System.Windows.Application.Current as App).IsFailed)
            {
                return;
            }

            // Runs before the window is shown, so Left/Top/Width/Height set here take effect as
            // the startup bounds.
            RestoreWindowPlacement();

            this.Loaded += new RoutedEventHandler(Window_Loaded);
            this.Unloaded += new RoutedEventHandler(Window_Unloaded);
            this.SizeChanged += new SizeChangedEventHandler(Window_SizeChanged);

            CreatePages();
        }

        /// <summary>
        /// Registers twelve pages; the capacity of 10 given to the dictionary only sizes its first
        /// allocation, and it grows as needed.
        /// </summary>
        private void CreatePages()
        {
            //use a dictionary to keep all pages, add them orderby pageId
            pages.Add(PageId.StartPage, new PageStart());
            pages.Add(PageId.ContentPage, new PageContent());
            pages.Add(PageId.EditingPage, new PageEditing());
            pages.Add(PageId.ExportPage, new PageExport());
            pages.Add(PageId.MenuAuthoringPage, new PageMenuAuthoring());
            pages.Add(PageId.PreviewPage, new PagePreview());
            pages.Add(PageId.RecordSetupPage, new PageRecordSetup());
            pages.Add(PageId.RecordPage, new PageRecord());
            pages.Add(PageId.CaptureToHDPage, new PageCaptureToHD());
            pages.Add(PageId.CaptureToMediaPage, new PageCaptureToMedia());
            pages.Add(PageId.AVChaptersPage, new PageAVChapters());
            pages.Add(PageId.PVRChaptersPage, new PagePVRChapters());
        }

        /// <summary>
        /// Disposes the ControlHost that FindChildByType returns for each page, if any; called from
        /// OnClosed after both border hosts have released their pages.
        /// </summary>
        private void ClearPages()
        {
            foreach (var page in pages)
            {
                // The cast assumes every page is a FrameworkElement, which holds for all the page
                // types added in CreatePages.
                ControlHost control = (page.Value as FrameworkElement).FindChildByType(typeof(ControlHost)) as ControlHost;
                if (control != null)
                {
                    control.Dispose();
                }
            }
        }

        #region Properties
        
        /// <summary>
        /// Dependency property, so bindings to ProjectTitle refresh when WM_UPDATETITLE sets it.
        /// </summary>
        public static readonly DependencyProperty ProjectTitleProperty = DependencyProperty.Register(
            "ProjectTitle", typeof(string), typeof(MainWindow), new UIPropertyMetadata());

        public string ProjectTitle
        {
            get { return (string)GetValue(ProjectTitleProperty); }
            set { SetValue(ProjectTitleProperty, value); }
        }
        #endregion

        #region Events
        /// <summary>
        /// Static, so subscribers don't need a window reference; raised once per load from the
        /// SystemIdle callback in Window_Loaded.
        /// </summary>
        public static event EventHandler LoadingCompleted;

        #endregion

        #region Main Window Events
        /// <summary>
        /// Load sequence: notify the command handler, add frame styles, load recent projects, pick
        /// border or shadow, queue idle and render-time work, show the start page, then start the
        /// auto-saver and bring the window forward.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {  
            AMCMethods.CommandHandler(AMCCommandId.AMCLoadOver, IntPtr.Zero, IntPtr.Zero);

            //add the system menu updating style
            SetWindowStyleAndRendering();

            // Recent projects are loaded before the start page is shown, and WM_RECENT_PROJECT
            // adds to this same singleton.
            SingletonObject<RecentProjectsManager>.Instance.Load();

            //don't add dropshadow under win7
            if (!App.IsOSVistaOrHigher)
            {
                //paint back end black gradient drop shadow 
                applicationBorder.Visibility = Visibility.Visible;
                // Before Vista a painted border replaces the shadow window, and the 1-pixel side
                // margins keep content off that border.
                mainContent.Margin = new Thickness(1, 0, 1, 0);
            }
            //show the shadow window when aero is on
            else if (DwmHelper.IsCompositionEnabled)
            {
                // Under Vista or later with composition off, neither the border nor the shadow is
                // shown; OnDwmCompositionChanged creates the shadow later if composition turns on.
                shadowWindow = new ShadowWindow();
                shadowWindow.Show(this);
            }

            // SystemIdle priority runs this only after all pending higher-priority dispatcher
            // work, rendering included; it re-checks IsLoaded because the window may have unloaded
            // in between.
            Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                new Action(() =>
                {
                    if (IsLoaded)
                    {
                        if (LoadingCompleted != null)
                        {
                            LoadingCompleted(this, e);
                        }
                    }
                }
                ));

            Common.LicenseHelper.InitAdvSession();

            // add startup page
            if (this.startupPage == PageId.None)
            {
                // Skipped when a WM_SWITCHPAGE already arrived and set startupPage, so that
                // request isn't overridden.
                SwitchPage(PageId.StartPage);
            }

            // Queued at Render priority so the start page can draw before the blocking project
            // load and its dialog run.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
            {
                string strAutoLoadName = string.Empty;
                // All four settings are copied into locals first because the next lines clear some
                // of them in the configuration; the locals keep the old values for the choice
                // below.
                bool lastExitNormal = AppSolution.Configuration.Projects.IsExitNormally;
                string autoLoadProject = AppSolution.Configuration.Projects.AutoLoadProject;
                string autoSavedOriginProject = AppSolution.Configuration.Projects.DocPathNameForAutoSave;
                string autoSavedProject = AppSolution.Configuration.Projects.LastAutoSavedProject;
                // reset exit normal flag and auto save project...
                AppSolution.Configuration.Projects.LastAutoSavedProject = string.Empty;
                // The flag is cleared on every start; in this class it is set back to true only by
                // WM_PRE_SHUTDOWN_PC, so an exit that skips that path is seen as abnormal next
                // time.
                AppSolution.Configuration.Projects.IsExitNormally = false;
                if (!lastExitNormal)
                {
                    // After an abnormal exit the stored auto-load project is cleared, although the
                    // local copy can still be used below if the user declines the auto-saved one.
                    AppSolution.Configuration.Projects.AutoLoadProject = string.Empty;
                }
                // Saved before any dialog or load, so a crash during loading still leaves the
                // reset flags on disk.
                AppSolution.Configuration.Save();

                // Outcomes: abnormal exit with an auto-saved file and Yes gives
                // "autosaved\r\norigin"; with No it gives the auto-load project if auto-load is
                // on, else empty; abnormal exit with no auto-saved file gives empty; normal exit
                // gives the auto-load project if enabled, else empty.
                if(!lastExitNormal)
                {
                    // load auto saved project
                    if(!string.IsNullOrEmpty(autoSavedProject))
                    {
                        if (EditingUI.MessageBox.Show(new StackPanel() { Children = { 
                            new TextBlock() { Text = Strings.StartPageAskLoadLastSavedProject, TextWrapping = TextWrapping.Wrap } } },
                            Strings.EditingUIDialogSelleVan,
                            MessageBoxButtons.YesNo,
                            MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                        {
                            const string doublePathSeperator = "\r\n";
                            // Example: autosaved "C:\a\p~.nvc" and origin "C:\a\p.nvc" give
                            // "C:\a\p~.nvc\r\nC:\a\p.nvc", one string carrying both paths.
                            strAutoLoadName = autoSavedProject + doublePathSeperator + autoSavedOriginProject;
                            // must load both auto saved project and this document path
                        }
                        else if (AppSolution.Configuration.Projects.IsAutoLoadEnable)
                        {
                            // Uses the local captured before the configuration value was cleared
                            // above, so the previous auto-load project still loads here.
                            strAutoLoadName = autoLoadProject;
                        }
                    }
                }
                else
                {
                    if(AppSolution.Configuration.Projects.IsAutoLoadEnable)
                    {
                        strAutoLoadName = autoLoadProject;
                    }
                }

                // show wait cursor
                Cursor = System.Windows.Input.Cursors.Wait;
                // check ui cmd line file for open ::>
                IntPtr hWnd = new WindowInteropHelper(this).Handle;
                // Passed even when empty, so the load-file command always runs; the string is sent
                // as a Unicode HGLOBAL pointer.
                AMCMethods.CommandHandler(AMCCommandId.AMCLoadFile, hWnd, Marshal.StringToHGlobalUni(strAutoLoadName));

                // check global add for add file to edit timeline ::>
                if (false == string.IsNullOrEmpty( App.Current.filelist))
                {
                    // Splits on the CR and LF characters and drops empties, so "a.mp4\r\nb.mp4"
                    // gives two names; the same split is used for WM_MAKEMOVIE_EXTERNALLY.
                    string[] filenames = App.Current.filelist.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    EditingViewSolution.Manager.SetPreAddedFiles(filenames);
                    AppSolution.Configuration.Timeline.LastProjectMode = ProjectMode.Editing;
                    AMCMethods.CommandHandler(AMCCommandId.AMCCmdLineFile, IntPtr.Zero, IntPtr.Zero);
                }
                // reset cursor
                Cursor = System.Windows.Input.Cursors.Arrow;
            }));

            // Seeded from the current AC status, so the battery warning in WindowProc shows at
            // most once per session and not at all when CheckACPowerStatus returns true.
            _batteryMsgReported = SingletonObject<PowerManager>.Instance.CheckACPowerStatus();

            //Project auto save
            if (AppSolution.Configuration.Projects.IsAutoSaveEnable)
            {
                // AutoSaveInterval is scaled by 60000 (a setting of 5 gives 300000), the same
                // scaling used in NotifyConfigurationChanged.
                _projectAutoSaver.Start(AppSolution.Configuration.Projects.AutoSaveInterval * 60000);
            }

            // Toggling Topmost around Activate brings the window above other applications, then
            // takes away the always-on-top state.
            Topmost = true;
            Activate();
            Topmost = false;
        }
        /// <summary>
        /// Stops the auto-saver so it doesn't keep running after the window is gone.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            _projectAutoSaver.Stop();
        }
        /// <summary>
        /// Notify conguration changed
        /// </summary>
        public void NotifyConfigurationChanged()
        {
            // The start page's DataContext is cast straight to PageStartViewModel, so it must stay
            // that type.
            FrameworkElement start = GetPage(PageId.StartPage) as FrameworkElement;
            if (start != null)
            {
                PageStartViewModel viewModel = (PageStartViewModel)start.DataContext;

                viewModel.IsRecentProjectsVisible = AppSolution.Configuration.Projects.IsRecentProjectsVisible;
            }

            // Start is called on every change while auto-save is enabled, and UpdateInterval
            // follows unconditionally with the same scaled value.
            if (AppSolution.Configuration.Projects.IsAutoSaveEnable)
            {
                _projectAutoSaver.Start(AppSolution.Configuration.Projects.AutoSaveInterval * 60000);
            }
            else
            {
                _projectAutoSaver.Stop();
            }
            _projectAutoSaver.UpdateInterval(AppSolution.Configuration.Projects.AutoSaveInterval * 60000);
        }
        /// <summary>
        /// The hook is installed as soon as the HWND exists, so messages sent before Loaded already
        /// reach WindowProc.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            //message attach
            messageSource = (HwndSource)HwndSource.FromDependencyObject(this);
            if (messageSource != null)
            {
                messageSource.AddHook(WindowProc);
            }

            // Only ShowMode 1 maps to Maximized; SaveWindowPos writes only 1 or 0, and any other
            // value, 3 included, opens normal here.
            WindowState = AppSolution.Configuration.MainWindow.ShowMode == 1
                                    ? WindowState.Maximized
                                    : WindowState.Normal;
        }
        /// <summary>
        /// Reads the current style and ORs the three frame bits into it, leaving every other style
        /// bit as it was.
        /// </summary>
        private void SetWindowStyleAndRendering()
        {
            HwndSource source = (HwndSource)HwndSource.FromDependencyObject(this);
            if (source == null)
            {
                return;
            }

            int ws = NativeMethods.GetWindowLong(source.Handle, NativeMethods.GWL_STYLE);
            // WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX
            ws = ws | 0x00070000;
            NativeMethods.SetWindowLong(source.Handle, NativeMethods.GWL_STYLE, ws);
        }

        /// <summary>
        /// Shapes the window with a native region: rounded corners when not maximized, none when
        /// maximized.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IntPtr myhandle = new WindowInteropHelper(this).Handle;
            // Regions are in device pixels, so the WPF size in device-independent units is
            // converted first.
            int width = NativeMethods.ConvertDIUToPixel(e.NewSize.Width);
            int height = NativeMethods.ConvertDIUToPixel(e.NewSize.Height);

            if (this.WindowState != WindowState.Maximized)
            {
                // The 23x23 ellipse rounds the corners; the extra pixel on width and height makes
                // the region reach the right and bottom edges.
                IntPtr clientRgn = NativeMethods.CreateRoundRectRgn(0, 0, width + 1, height + 1, 23, 23);
                // A 20x20 square at the bottom-right is ORed in, so that one corner stays square;
                // the square's own handle is freed once merged.
                IntPtr bottomRightRgn = NativeMethods.CreateRectRgn(width - 20, height - 20, width, height);

                NativeMethods.CombineRgn(clientRgn, clientRgn, bottomRightRgn, NativeMethods.CombineRgnStyles.RGN_OR);
                NativeMethods.DeleteObject(bottomRightRgn);
                // After SetWindowRgn succeeds the system owns the region handle passed in, so it
                // is deleted here only when the call failed.
                if (NativeMethods.SetWindowRgn(myhandle, clientRgn, 1) == 0)
                    NativeMethods.DeleteObject(clientRgn);
            }
            else
            {
                // A zero region removes the clipping, so the maximized window fills its area
                // without rounded corners.
                NativeMethods.SetWindowRgn(myhandle, IntPtr.Zero, 1);
            }
        }
        #endregion

        /// <summary>
        /// Called after every page switch so the buttons and header commands reflect the new page.
        /// </summary>
        private void ResetToolBarAndHeaderBar()
        {
            ToolBarButtons.ResetButtons();
            MainWindowHeader.ResetState();
            MainWindowHeader.UpdateHeaderBarCommands();
        }

        /// <summary>
        /// Once true, the battery warning in WindowProc is never shown again this session.
        /// </summary>
        private bool _batteryMsgReported;

        /// <summary>
        /// Returns zero except for the hit-test and NCACTIVATE results; cases that return early
        /// skip the header, tool bar and AMCMethods forwarding at the end.
        /// </summary>
        private IntPtr WindowProc(IntPtr windowHandle, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // DeviceDetector sees every message first, before any case can return early.
            DeviceDetector.HandleMessage(msg, wParam, lParam);

            switch (msg)
            {
                case NativeMethods.WM_POWERBROADCAST:
                    // Only power-status changes are examined, and only until the warning has been
                    // shown; handled is set even when the machine is on AC power.
                    if (wParam == (IntPtr)NativeMethods.PBT_APMPOWERSTATUSCHANGE && !_batteryMsgReported)
                    {
                        NativeMethods.SystemPowerStatus status = new NativeMethods.SystemPowerStatus();
                        // AC line offline: running on battery
                        if (NativeMethods.GetSystemPowerStatus(ref status) && (status.ACLineStatus == 0))
                        {
                            _batteryMsgReported = true;
                            ContinueQueryHelper.GetQueryResult(QueryType.BatteryWarning);
                        }

                        handled = true;
                    }
                    break;

                case NativeMethods.WM_DWMCOMPOSITIONCHANGED:
                    OnDwmCompositionChanged();
                    break;

                case NativeMethods.WM_GETMINMAXINFO:
                    OnGetMinMaxInfo(windowHandle, lParam);
                    break;

                // Marking this handled with a zero result makes the client area cover the whole
                // window, so the system draws no standard frame.
                case 0x0083: // WM_NCCALCSIZE
                    // disable autom nonclient area rendering
                    handled = true;
                    break;

                case 0x0086: // WM_NCACTIVATE
                    handled = true;
                    // An lParam of -1 tells DefWindowProc not to repaint the nonclient area while
                    // still updating activation state.
                    return NativeMethods.DefWindowProc(windowHandle, 0x0086, wParam, new System.IntPtr(-1));

                // The shadow window is reordered when the application gains or loses activation,
                // so it stays right behind the main window.
                case 0x001C: // WM_ACTIVATEAPP
                    if (shadowWindow != null)
                    {
                        shadowWindow.CorrectZOrder();
                    }
                    break;

                case NativeMethods.WM_NCHITTEST:
                    handled = true;
                    // Returns a hit-test code so the custom border resizes the window and the
                    // header bar drags it.
                    return (System.IntPtr)OnNcHitTest(windowHandle, lParam);

                // wParam carries the PageId as an integer; the switch is dispatched to the UI
                // thread.
                case WM_SWITCHPAGE:
                    handled = true;

                    this.Dispatcher.TryInvoke(
                        new Action(
                            () =>
                            {
                                SwitchPage((PageId)(int)wParam);

                                // Only the first requested page is recorded; later switches leave
                                // startupPage alone.
                                if (startupPage == PageId.None)
                                {
                                    startupPage = (PageId)(int)wParam;
                                }
                            }
                        )
                    );
                    break;

                case WM_UPDATETITLE:
                    ProjectTitle = Marshal.PtrToStringUni(wParam);
                    // An empty project title falls back to the application name for the window
                    // title, while ProjectTitle keeps the empty value.
                    Title = (string.IsNullOrEmpty(ProjectTitle) ? Strings.VisionApplicationName : ProjectTitle);
                    PageStart start = (PageStart)GetPage(PageId.StartPage);

                    // lParam, the project file name, goes to the start page, which is assumed to
                    // be a PageStart.
                    start.SetProjectName(Marshal.PtrToStringUni(lParam));
                    break;

                case WM_RESETSTARTMENU:
                    PageStart reset_start = (PageStart)GetPage(PageId.StartPage);

                    reset_start.ResetStartMenu();
                    break;

                case WM_HIDE_IN_TRAY:
                    // Hides both the window and its shadow; no null check is made on shadowWindow.
                    WindowExtensions.ShowWindow(this, WindowExtensions.WindowShow.SW_HIDE);
                    WindowExtensions.ShowWindow(shadowWindow, WindowExtensions.WindowShow.SW_HIDE);
                    break;

                case WM_RESTORE_FROM_TRAY:
                    WindowExtensions.ShowWindow(this, WindowExtensions.WindowShow.SW_SHOW);
                    WindowExtensions.ShowWindow(shadowWindow, WindowExtensions.WindowShow.SW_SHOW);
                    break;

                case NativeMethods.WM_DEVICECHANGE:
                case WM_NEROAPIINITED:
                    // Both messages only refresh the device-dependent start menus, and only while
                    // the start page is current.
                    if (GetCurrPage() == PageId.StartPage)
                    {
                        if (msg == NativeMethods.WM_DEVICECHANGE)
                        {
                            // Device events other than arrival and removal-complete end processing
                            // here with zero, skipping the forwarding at the end of WindowProc.
                            if (wParam != (IntPtr)DBT_DEVICEARRIVAL && wParam != (IntPtr)DBT_DEVICEREMOVECOMPLETE)
                            {
                                return IntPtr.Zero;
                            }
                        }
                        FrameworkElement start_ele = (FrameworkElement)GetPage(PageId.StartPage);
                        if (start_ele != null)
                        {
                            (start_ele.DataContext as PageStartViewModel).UpdateDeviceRelativeMenus();
                        }
                    }
                    break;

                case WM_RECENT_PROJECT:
                    //add to recent projects
                    string fileName = Marshal.PtrToStringUni(wParam);
                    // Every file reported is added to recent projects, whatever its extension.
                    SingletonObject<RecentProjectsManager>.Instance.Add(fileName);

                    // Only .nvc files, compared without regard to case, become the auto-load
                    // project; the configuration is saved only when the value changes.
                    if (Path.GetExtension(fileName).ToLower() == ".nvc")
                    {
                        if (AppSolution.Configuration.Projects.AutoLoadProject != fileName)
                        {
                            // save last created project for auto load when openning SelleVan
                            AppSolution.Configuration.Projects.AutoLoadProject = fileName;
                            AppSolution.Configuration.Save();
                        }
                    }
                    break;

                case WM_APPEXIT:
                    // Shuts down without the checks in OnClosing that could cancel a normal close.
                    Application.Current.Shutdown();
                    break;

                case WM_NEWAUTOSAVEPROJECT:
                    _projectAutoSaver.NewProjectSaved(Marshal.PtrToStringUni(wParam), Marshal.PtrToStringUni(lParam));
                    break;

                case WM_PRE_SHUTDOWN_PC:
                    // This case sets the exit-normal flag that Window_Loaded reads on the next
                    // start.
                    AppSolution.Configuration.Projects.IsExitNormally = true;
                    AppSolution.Configuration.Save();
                    break;

                case WM_SYNCTOTITLE:
                    if(currentPage == PageId.EditingPage)
                    {
                        var pageEdit = GetPage(currentPage) as PageEditing;
                        if (pageEdit != null)
                        {
                            pageEdit.SyncToTitle(false);
                        }
                        EditingViewSolution.EditViewModel.PreviewViewModel.ClearPreviewSelection();
                    }
                    break;

                case WM_OPEN_MEDIAFILE_EXTERNALLY:
                    {
                        // Only sets the cursor for the mouse's current position; unlike the case
                        // below it doesn't reset it afterwards.
                        Mouse.SetCursor(Cursors.Wait);
                        string path = Marshal.PtrToStringUni(wParam);
                        FrameworkElement startPage = (FrameworkElement)GetPage(PageId.StartPage);
                        if (startPage != null)
                        {
                            var viewmodel = startPage.DataContext as PageStartViewModel;
                            (viewmodel.DropZoneDragDrop as DropZoneDragDrop).OpenMediaFilesExternally(path);
                        }
                    }
                    break;
                case WM_MAKEMOVIE_EXTERNALLY:
                    {
                        Cursor = Cursors.Wait;
                        // Same steps as the command-line file list in Window_Loaded: queue the
                        // files, switch the mode to editing, then run the command-line file
                        // command.
                        string[] filenames = Marshal.PtrToStringUni(wParam).Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        EditingViewSolution.Manager.SetPreAddedFiles(filenames);
                        AppSolution.Configuration.Timeline.LastProjectMode = ProjectMode.Editing;
                        AMCMethods.CommandHandler(AMCCommandId.AMCCmdLineFile, IntPtr.Zero, IntPtr.Zero);
                        Cursor = Cursors.Arrow;
                    }
                    break;
            }
            // Every message that reaches this point, handled or not, is also given to the header
            // bar, tool bar and AMCMethods, in that order.
            MainWindowHeader.HandleMessage(msg, wParam, lParam);
            ToolBarButtons.HandleMessage(msg, wParam, lParam);
            AMCMethods.MessageHandler(windowHandle, msg, wParam, lParam);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Screen coordinates arrive packed in lParam: x in the low 16 bits, y in the next 16, each
        /// read as signed short so negative multi-monitor positions survive. Example: 0x00C80064
        /// gives X=100, Y=200.
        /// </summary>
        private int OnNcHitTest(IntPtr windowHandle, IntPtr lParam)
        {
            NativeMethods.NativePoint mousePosition = new NativeMethods.NativePoint()
            {
                X = (short)lParam.ToInt64(),
                Y = (short)(lParam.ToInt64() >> 16)
            };

            NativeMethods.RECT windowPosition;
            NativeMethods.GetWindowRect(windowHandle, out windowPosition);

            //hit corners:
            if (System.Windows.WindowState.Maximized != this.WindowState)
            {
                // Corners are checked before edges, so a point inside both bands picks the corner.
                // Example: window Left=100, Top=50 and mouse at (105,55) is within 10 pixels of
                // both edges, giving HTTOPLEFT; at (150,52) only the 5-pixel top band matches,
                // giving HTTOP.
                if (mousePosition.Y < windowPosition.Top + CORNER_SIZE && mousePosition.X < windowPosition.Left + CORNER_SIZE)
                {
                    return NativeMethods.HTTOPLEFT;
                }
                else if (mousePosition.Y < windowPosition.Top + CORNER_SIZE && mousePosition.X > windowPosition.Right - CORNER_SIZE)
                {
                    return NativeMethods.HTTOPRIGHT;
                }
                else if (mousePosition.Y > windowPosition.Bottom - CORNER_SIZE && mousePosition.X < windowPosition.Left + CORNER_SIZE)
                {
                    return NativeMethods.HTBOTTOMLEFT;
                }
                else if (mousePosition.Y > windowPosition.Bottom - CORNER_SIZE && mousePosition.X > windowPosition.Right - CORNER_SIZE)
                {
                    return NativeMethods.HTBOTTOMRIGHT;
                }

                //hit borders:
                else if (mousePosition.Y < windowPosition.Top + BORDER_SIZE)
                {
                    return NativeMethods.HTTOP;
                }
                else if (mousePosition.Y > windowPosition.Bottom - BORDER_SIZE)
                {
                    return NativeMethods.HTBOTTOM;
                }
                else if (mousePosition.X < windowPosition.Left + BORDER_SIZE)
                {
                    return NativeMethods.HTLEFT;
                }
                else if (mousePosition.X > windowPosition.Right - BORDER_SIZE)
                {
                    return NativeMethods.HTRIGHT;
                }
            }

            //hit caption areas:
            HeaderBar mainWindowHeader = this.MainWindowHeader as HeaderBar;
            // Reached when maximized or when the point is off the borders; the header bar area
            // drags the window and anything else is client area.
            if (mainWindowHeader != null && HeaderBar.IsMouseOverWindowHeader(new Point(mousePosition.X, mousePosition.Y), mainWindowHeader))
            {
                return NativeMethods.HTCAPTION;
            }

            //default return value means mouse is in the client area:
            return NativeMethods.HTCLIENT;
        }

        /// <summary>
        /// Limits maximizing to the monitor's work area so a maximized borderless window doesn't
        /// cover the taskbar.
        /// </summary>
        private static void OnGetMinMaxInfo(IntPtr handle, IntPtr parameter)
        {
            // The MINMAXINFO that lParam points to is copied out, edited and written back at the
            // end.
            var mmi = (NativeMethods.MINMAXINFO)Marshal.PtrToStructure(parameter, typeof(NativeMethods.MINMAXINFO));
            var monitor = NativeMethods.MonitorFromWindow(handle, NativeMethods.MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                var monitorInfo = new NativeMethods.MONITORINFO();

                NativeMethods.GetMonitorInfo(monitor, monitorInfo);
                
                var rcWorkArea = monitorInfo.rcWork;
                var rcMonitorArea = monitorInfo.rcMonitor;

                // ptMaxPosition is relative to the monitor, hence the offset between work and
                // monitor areas. Example: a 40-pixel taskbar on the left gives x=40.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                // Example: a 1920x1080 monitor with a 40-pixel taskbar at the bottom has work area
                // 0,0-1920,1040, giving a maximum size of 1920x1040.
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);
            }

            // Written back even when no monitor was found, in which case the values are the
            // unchanged defaults.
            Marshal.StructureToPtr(mmi, parameter, true);
        }

        /// <summary>
        /// Applies the saved startup rectangle when it is big enough and mostly on screen;
        /// otherwise it keeps the XAML size but shrinks it to fit the primary screen's work area.
        /// </summary>
        private void RestoreWindowPlacement()
        {
            // ShowMode 3 leaves position and size at their XAML defaults.
            if (AppSolution.Configuration.MainWindow.ShowMode == 3)
            {
                // minimized
                return;
            }

            // Stays true unless the saved rectangle passes both checks below.
            bool outOfBound = true;
            System.Drawing.Rectangle desiredStartupRectangle = new System.Drawing.Rectangle(
                (int)AppSolution.Configuration.MainWindow.StarupRect.X,
                (int)AppSolution.Configuration.MainWindow.StarupRect.Y,
                (int)AppSolution.Configuration.MainWindow.StarupRect.Width,
                (int)AppSolution.Configuration.MainWindow.StarupRect.Height);

            // The visible area is summed over all screens and must be at least 90%. Example: a
            // 1000x800 rectangle needs 720000; with a 1920-wide screen and X=1000, the overlap is
            // 920x800 = 736000, so it is accepted.
            if (desiredStartupRectangle.Width >= this.MinWidth && desiredStartupRectangle.Height >= this.MinHeight)
            {
                // Enusre 90% of the startup form resides on the visible screen(s)
                if (System.Windows.Forms.Screen.AllScreens.Select(screen => System.Drawing.Rectangle.Intersect(screen.WorkingArea, desiredStartupRectangle).Size)
                                                          .Select(size => size.Width * size.Height).Sum() >= 0.9 * desiredStartupRectangle.Width * desiredStartupRectangle.Height)
                {
                    // Saved values are device pixels and are converted to device-independent units
                    // before being applied.
                    this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    this.Left = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Left);
                    this.Top = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Top);
                    this.Width = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Width);
                    this.Height = NativeMethods.ConvertPixelToDIU(desiredStartupRectangle.Height);
                    outOfBound = false;
                }
            }

            // Fallback: only dimensions larger than the primary work area are changed, and each
            // one is moved to that area's edge.
            if (outOfBound)
            {
                // check for custom starup size bigger than screen
                System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

                // resize main window if needed:
                double top = NativeMethods.ConvertPixelToDIU(workingArea.Top);
                double height = NativeMethods.ConvertPixelToDIU(workingArea.Height);
                double left = NativeMethods.ConvertPixelToDIU(workingArea.Left);
                double width = NativeMethods.ConvertPixelToDIU(workingArea.Width);

                if (this.Height > height)
                {
                    this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    this.Top = top;
                    this.Height = height;
                }
                if (this.Width > width)
                {
                    this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    this.Left = left;
                    this.Width = width;
                }
            }

        }

        /// <summary>
        /// Both border hosts drop their pages before ClearPages disposes the hosted controls; the
        /// load-menu command and keyboard unhooking follow.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            EditingPageBorder.Child = null;
            PageBorder.Child = null;
            ClearPages();
            AMCMethods.CommandHandler(AMCCommandId.AMCCmdLineLoadMenu, IntPtr.Zero, IntPtr.Zero);

            PreviewKeyDown -= new KeyEventHandler(MainWindow_PreviewKeyDown);

            base.OnClosed(e);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Attached here because OnInitialized runs inside InitializeComponent, before the
            // constructor's early return on a failed start.
            PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
        }

        /// <summary>
        /// On the content and menu-authoring pages, the navigation keys are marked handled at the
        /// tunnelling stage, so no control inside those pages receives them.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((currentPage == PageId.ContentPage)
                || (currentPage == PageId.MenuAuthoringPage))
            {
                if (e.Key == Key.Home || e.Key == Key.End || e.Key == Key.PageUp || e.Key == Key.PageDown
                    || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Restores a minimized window before activating it; a maximized or normal window keeps its
        /// state.
        /// </summary>
        private void OnSysTrayIconClicked(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            Activate();
        }

        private void OnWindowActivate(object sender, EventArgs e)
        {
            Activate();
        }

        /// <summary>
        /// Keeps the shadow window in step with DWM composition: one is created when it turns on,
        /// and any existing one is closed when it turns off.
        /// </summary>
        private void OnDwmCompositionChanged()
        {
            if (DwmHelper.IsCompositionEnabled)
            {
                if (shadowWindow == null)
                {
                    shadowWindow = new ShadowWindow();
                    shadowWindow.Show(this);
                }
            }
            else
            {
                if (shadowWindow != null)
                {
                    shadowWindow.Close();
                }
                shadowWindow = null;
            }
        }

        /// <summary>
        /// Close can be cancelled twice: first if the command handler vetoes exit, then if saving
        /// is still in progress. Placement is saved only when both allow it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // On a failed start none of these checks run and the window closes normally.
            if (!(System.Windows.Application.Current as App).IsFailed)
            {
                // first to check if need to cancel the exit.
                if (false == AMCMethods.CommandHandler(AMCCommandId.AMCCheckNeedCancelExit, IntPtr.Zero, IntPtr.Zero))
                {
                    e.Cancel = true;
                }
                else
                {
                    // On the editing page, pending media additions are cancelled and the page
                    // syncs to its title before the saving check, even if that check then cancels
                    // the close.
                    if (currentPage == PageId.EditingPage)
                    {
                        var pageEdit = GetPage(currentPage) as PageEditing;
                        if (pageEdit != null)
                        {
                            if (MediaAssetManager.Instant.IsAddingFiles())
                            {
                                MediaAssetManager.Instant.CancelAsync();
                            }
                            pageEdit.SyncToTitle(false);
                        }
                    }
                    // check saving state...
                    if (false == AMCMethods.CommandHandler(AMCCommandId.AMCCheckSavingState, IntPtr.Zero, IntPtr.Zero))
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        // ExitUI runs only when the close will go ahead and the editing page is
                        // current.
                        if(currentPage==PageId.EditingPage)
                        {
                            EditingViewSolution.Manager.ExitUI();
                        }
                        SaveWindowPos();
                    }
                }
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Stores the window's normal (restored) bounds and whether it is maximized; any exception
        /// is swallowed, so closing never fails here.
        /// </summary>
        protected void SaveWindowPos()
        {
            try
            {
                IntPtr hMainWnd = AppSolution.MainWindowHandle;

                NativeMethods.WINDOWPLACEMENT info = NativeMethods.WINDOWPLACEMENT.Default;
                // GetWindowPlacement reports the restored rectangle even while maximized, so the
                // next start gets the normal size back.
                if (NativeMethods.GetWindowPlacement(hMainWnd, ref info))
                {
                    // Built from two corner points, so Width = Right - Left and Height = Bottom -
                    // Top in device pixels.
                    AppSolution.Configuration.MainWindow.StarupRect = new System.Windows.Rect(
                        new Point(info.NormalPosition.Left, info.NormalPosition.Top),
                        new Point(info.NormalPosition.Right, info.NormalPosition.Bottom));
                    // Any state other than maximized, minimized included, is saved as 0.
                    AppSolution.Configuration.MainWindow.ShowMode = info.ShowCmd == NativeMethods.SW_MAXIMIZE ? 1 : 0;
                    AppSolution.Configuration.Save();
                }
            }
            catch { }
        }

        #region Page Switch
        /// <summary>
        /// Static so other code can switch pages through Application.Current.MainWindow. It ignores
        /// a switch to the current page or to an id without a registered page.
        /// </summary>
        protected static void SwitchPage(PageId pageId)
        {
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                //win17373: deal with msg WM_SWITCHPAGE when current page is same as pageId

                if (pageId == mainWindow.currentPage)
                {
                    return;
                }

                if (!mainWindow.pages.ContainsKey(pageId))
                {
                    return;
                }

                // lastPage only changes when a page was already shown, so the first switch reports
                // lastPage at its default.
                if (mainWindow.currentPage != PageId.None)
                {
                    mainWindow.lastPage = mainWindow.currentPage;
                }

                // The page handler and the switch event subscribers both hear of the change before
                // the visual swap below.
                AMCMethods.PageHandler(
                    AMCPageCmdId.PageChange,
                    (IntPtr)(int)pageId,
                    (IntPtr)(int)mainWindow.lastPage);

                AppSolution.GetEvent<NotifySwitchPageEvent>().Publish(new NotifySwitchPageEventArgs((int)mainWindow.lastPage, (int)pageId));

                // The editing page has its own host; the previous page stays visible in
                // PageBorder, under a wait cursor, until EditingPage_Loaded hides it.
                if (pageId == PageId.EditingPage)
                {
                    mainWindow.Cursor = System.Windows.Input.Cursors.Wait;
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                    mainWindow.EditingPageBorder.Child = mainWindow.pages[pageId];
                    (mainWindow.pages[pageId] as FrameworkElement).Loaded += EditingPage_Loaded;
                }
                else
                {
                    // Leaving the editing page releases it from its host so only PageBorder shows
                    // content.
                    mainWindow.EditingPageBorder.Child = null;

                    mainWindow.PageBorder.Child = mainWindow.pages[pageId];
                    mainWindow.PageBorder.Visibility = Visibility.Visible;

                    mainWindow.Focus();
                }

                // Set only after the visual swap, so handlers called above still see the old
                // currentPage.
                mainWindow.currentPage = pageId;

                // reset toolbar buttons and headerbar
                mainWindow.ResetToolBarAndHeaderBar();
            }
        }

        /// <summary>
        /// Deferred to Render priority so the editing page can draw before the old page is hidden.
        /// It unsubscribes itself, so each subscription made in SwitchPage runs once.
        /// </summary>
        private static void EditingPage_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
            {
                MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

                // Clears both the window cursor and the global override set in SwitchPage.
                mainWindow.Cursor = Cursors.Arrow;
                Mouse.OverrideCursor = null;

                (mainWindow.pages[PageId.EditingPage] as FrameworkElement).Loaded -= EditingPage_Loaded;

                // Hidden rather than collapsed, so PageBorder keeps its layout space.
                mainWindow.PageBorder.Child = null;
                mainWindow.PageBorder.Visibility = Visibility.Hidden;

                mainWindow.Focus();
            }));
        }

        /// <summary>
        /// Asks the page handler to advance; any positive result counts as success.
        /// </summary>
        public static bool NextPage()
        {
            if (AMCMethods.PageHandler(AMCPageCmdId.SwitchNext, IntPtr.Zero, IntPtr.Zero) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same as NextPage but moves back; results of zero or less return false.
        /// </summary>
        public static bool PreviousPage()
        {
            if (AMCMethods.PageHandler(AMCPageCmdId.SwitchPrev, IntPtr.Zero, IntPtr.Zero) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns null for PageId.None or when the main window isn't a MainWindow; the dictionary
        /// indexer throws KeyNotFoundException for any other id that has no page.
        /// </summary>
        public static UIElement GetPage(PageId pageId)
        {
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mainWindow != null && pageId != PageId.None)
            {
                return mainWindow.pages[pageId];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns PageId.None when the application's main window isn't a MainWindow.
        /// </summary>
        public static PageId GetCurrPage()
        {
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                return mainWindow.currentPage;
            }
            return PageId.None;
        }

        /// <summary>
        /// Returns the page shown before the current one, or PageId.None when the main window isn't
        /// a MainWindow.
        /// </summary>
        public static PageId GetLastPage()
        {
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                return mainWindow.lastPage;
            }
            return PageId.None;
        }
        #endregion Page Switch
    }
}
