/*
 * Periodically auto-saves the open project on the UI thread while the application is idle. A
 * System.Timers.Timer fires on a pool thread, and each tick is queued to the UI dispatcher at
 * ApplicationIdle priority. There it checks the import state and write access, flushes the current
 * title when the editing page is shown, and issues AutoSaveProject. NewProjectSaved separately
 * records the auto-save paths in the configuration and saves it.
 */
using SelleVan.Common;
using SelleVan.Editing;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace SelleVan
{
    public class ProjectAutoSaver
    {
        private System.Timers.Timer _autoSaveTimer;

        /// <summary>
        /// Calling Start while a timer exists does nothing, so the first interval, in milliseconds,
        /// stays until UpdateInterval changes it.
        /// </summary>
        public void Start(int interval)
        {
            if (_autoSaveTimer == null)
            {
                _autoSaveTimer = new System.Timers.Timer();
                _autoSaveTimer.Interval = interval;
                _autoSaveTimer.Elapsed += new ElapsedEventHandler(AutoSaveTimer_Elapsed);
                _autoSaveTimer.Enabled = true;
                _autoSaveTimer.Start();
            }
        }

        public void Stop()
        {
            if (_autoSaveTimer != null)
            {
                _autoSaveTimer.Stop();
                // Disposing and nulling the timer lets a later Start create a new one.
                _autoSaveTimer.Dispose();
                _autoSaveTimer = null;
            }
        }

        public void UpdateInterval(int newInterval)
        {
            // Has no effect while stopped; the next Start takes its own interval.
            if (_autoSaveTimer != null)
            {
                _autoSaveTimer.Interval = newInterval;
            }
        }

        public void NewProjectSaved(string docPathName, string autoSaveProject)
        {
            AppSolution.Configuration.Projects.LastAutoSavedProject = autoSaveProject;
            AppSolution.Configuration.Projects.DocPathNameForAutoSave = docPathName;
            AppSolution.Configuration.Save();
        }

        private void AutoSaveTimer_Elapsed(object source, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so the save work is marshalled to the UI
            // thread and waits until it is idle. The timer keeps repeating because AutoReset is
            // left at its default.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    if (!AMCMethods.ExpressFunc.IsImportingPPT())
                    {
                        if (AMCMethods.CommandHandler(AMCCommandId.CheckWriteAccessToAutoSaveFolder))
                        {
                            // The current editing title is saved and pushed into the title info
                            // first, but only when the editing page is shown.
                            if (MainWindow.GetCurrPage() == PageId.EditingPage)
                            {
                                TitleLoadInfo title_info = new TitleLoadInfo();
                                EditingSolution.Manager.Saver.SaveTitle(EditingSolution.Manager.CurrentTitleId, ref title_info, false);
                                AMCMethods.ExpressFunc.SetTitleInfo(title_info, true);
                            }
                            // A failed auto-save is only traced; the timer keeps running.
                            if (!AMCMethods.CommandHandler(AMCCommandId.AutoSaveProject))
                            {
                                NVTrace.TraceOutput("AutoSaveProject failed.");
                            }
                        }
                    }
                }));
        }
    }
}
