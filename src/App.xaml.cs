/*
 * Sets up the WPF application and ties its lifetime to licensing, tracking and the AMC layer. The
 * constructor records the start time and arranges for the license helper's language to become the
 * UI culture once the main window finishes loading. OnStartup reads an optional file-list argument
 * pair, hands the policy's license objects to LicenseHelper, starts tracking and user-data
 * collection, initializes AMC and, outside a debugger, attaches handlers for unhandled exceptions.
 * OnExit waits for startup to signal _startupPassed unless startup failed, then tears the services
 * down and saves the configuration with the normal-exit flag set.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using Ellemex.Framework.UXLibrary.Helpers;
using Ellemex.Framework.Wpf;
using Ellemex.License;
using SelleVan.Common;
using SelleVan.Common.Local;
using SelleVan.Utilities;

using Application = System.Windows.Application;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Set when AMC initialization fails or the framework reports a startup failure; OnExit
        /// reads it to decide whether to wait on _startupPassed.
        /// </summary>
        public bool IsFailed = false;
        /// <summary>
        /// After OnStartup this holds the text of the listed file, not its path; it stays null when
        /// the arguments don't match or the file can't be read.
        /// </summary>
        public string filelist;
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// Manual reset and initially unsignaled. OnStartup sets it on both its success path and
        /// its AMC failure path, and a non-failed OnExit blocks on it.
        /// </summary>
        private readonly ManualResetEvent _startupPassed = new ManualResetEvent(false);

        /// <summary>
        /// The base is built with a policy created from the application id below, and Init hooks
        /// the window event before any window loads.
        /// </summary>
        private App()
            : base(new Ellemex.Framework.Policy.Ellemex11Policy(EllemexAppId))
        {
            StartTime = DateTime.Now;
            Init();
        }

        public static EllemexApplicationId EllemexAppId => EllemexApplicationId.AppIdMacrovisionVideoEditor;

        private void Init()
        {
            // The handler sets the UI culture of whichever thread raises LoadingCompleted.
            SelleVan.MainWindow.LoadingCompleted += delegate
            {
                Thread.CurrentThread.CurrentUICulture = LicenseHelper.Language;
            };
        }

        /// <summary>
        /// Compares only the major version: 6.1 and 10.0 pass, 5.1 fails.
        /// </summary>
        public static bool IsOSVistaOrHigher => Environment.OSVersion.Version.Major >= 6;

        /// <summary>
        /// The "as" cast yields null when the running Application is not this App type.
        /// </summary>
        public static new App Current => Application.Current as App;

        public static string ApplicationName => "Ellemex Video";

        public IEllemexApplication EllemexApplication => GetLicenseObject<IEllemexApplication>("EllemexApplication");
        public IApplicationLicense License => GetLicenseObject<IApplicationLicense>("ApplicationLicense");

        /// <summary>
        /// Returns null when the named object is absent or of another type, or when the lookup
        /// throws; a throw is logged and not rethrown.
        /// </summary>
        private T GetLicenseObject<T>(string objectName) where T : class
        {
            T licObj = null;

            try
            {
                licObj = ApplicationPolicy.GetUnderlyingObject(objectName) as T;
            }
            catch (Exception)
            {
                Ellemex.Framework.Toolkit.Logger.Error("Failed to retrieve License object");
            }
            
            return licObj;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Only an exact pair like "-new:slideshow -filelist:x.txt" is recognized. The flag and
            // prefix are compared case-insensitively, and the prefix is cut from the second argument,
            // leaving "x.txt", whose lines name the media files; a list that can't be read gives none.
            if (e.Args.Count() == 2)
            {
                if (e.Args[0].ToLower().CompareTo("-new:slideshow") == 0 && e.Args[1].ToLower().StartsWith("-filelist:"))
                {
                    filelist = e.Args[1].Substring("-filelist:".Length);
                    try
                    {
                        filelist = System.IO.File.ReadAllText(filelist);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Failed to read the file list: " + ex.Message);
                        filelist = null;
                    }
                }
            }

            // Set license
            LicenseHelper.SetLicense(License);
            LicenseHelper.Init();
            LicenseHelper.SetEllemexApplication(EllemexApplication);

            GAnalyticsHelper.Instance.StartGATrack(ApplicationName, Assembly.GetExecutingAssembly().GetName().Version.ToString());
            UserDataHelper.Instance.StartCollection();

            // A false result marks startup as failed and kills the current process, so the
            // exception handlers and the style dictionary below are never set up.
            if (!AMCMethods.AMCInit())
            {
                IsFailed = true;
                Process.GetCurrentProcess().Kill();
                _startupPassed.Set();
                return;
            }

            // Under a debugger no handlers are attached, so unhandled exceptions reach the
            // debugger directly.
            if (!Debugger.IsAttached)
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                DispatcherUnhandledException += Application_DispatcherUnhandledException;
            }

            NativeMethods.SetDllDirectory(string.Empty);

            // Signaled before the optional style merge; OnExit only waits for this point.
            _startupPassed.Set();

            if (AppSolution.Configuration.Editing.UseSystemDefaultStyle)
            {
                // Added last among the merged dictionaries, so its keys take precedence over those
                // of earlier merged dictionaries during resource lookup.
                Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("UseSystemDefaultStyle.xaml", UriKind.Relative) });
            }
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The exception is logged before any decision on Handled.
            NVTrace.ExceptionOutput(e.Exception);

            if (AppSolution.Configuration.Debug.IsEditingDebugEnable)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }

            // always leave the exception unhandled so the crash handler takes over
            e.Handled = false;
        }

        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only logs the event arguments; nothing is recovered here.
            NVTrace.ErrorOutput("{0}", e.ToString());
        }

        protected override void OnStartupFailed(Ellemex.Framework.Toolkit.FrameworkException ex)
        {
            // Set before Shutdown triggers OnExit, so that OnExit skips the wait on
            // _startupPassed.
            IsFailed = true;
            base.OnStartupFailed(ex);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// when exiting - release tracking, license and engine resources,
        /// then save the configuration.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Runs before the failure check, so the display is restored even after a failed
                // startup.
                DisplayMonitor.RestoreToUserSetting();
                if (!IsFailed)
                {
                    // Blocks until OnStartup has signaled.
                    _startupPassed.WaitOne();

                    Trace.TraceInformation("App.OnExit() calling baseclass' implementation\n ManagedThreadId:"
                        + System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                // Stop collecting user data
                UserDataHelper.Instance.StopCollection();
                GAnalyticsHelper.Instance.StopGATrack();

                // Release license
                ContentLicenseChecker.Instance.DeInit();
                LicenseHelper.SetLicense(null);

                AppData.CleanAll();
                AMCMethods.AMCUnInit();

                // Save configuration
                AppSolution.Configuration.Projects.IsExitNormally = true;
                // Reached only when every earlier step succeeded; if one throws, the normal-exit
                // flag is neither set nor saved.
                AppSolution.Configuration.Save();

                NVTrace.TraceOutput("Exit normally");
                // Skipped when a framework or null-reference exception is caught below; those are
                // logged, and any other exception type propagates out of OnExit.
                base.OnExit(e);
            }
            catch (Ellemex.Framework.Toolkit.FrameworkException ex)
            {
                Trace.TraceError(@"It might be a bug in EllemexApplication. Framework exception:" + ex);
            }
            catch (NullReferenceException ex)
            {
                Trace.TraceError(@"It might be a bug in EllemexApplication. NullReference exception:" + ex);
            }
            
            // Logged after either the full path or a caught exception.
            Trace.TraceInformation("App.OnExit() called baseclass' implementation");
        }
    }
}
