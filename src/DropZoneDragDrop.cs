/*
 * Turns files dropped from Windows Explorer, or passed in as a '|'-separated list, into a new
 * editing or authoring project. OnDrop and OpenMediaFilesExternally store the paths, start a
 * BackgroundWorker whose DoWork scans each file, and queue a modal progress dialog on the
 * dispatcher. The scan folds asset types, the largest video resolution and the highest frame rate
 * into shared fields. When the worker completes, the completion handler closes the dialog and,
 * unless the scan was cancelled or found nothing, picks a project type and switches mode.
 * ResetDropData then clears all shared state so the next drop is accepted.
 */
using SelleVan.Common;
using SelleVan.EditingUI;
using System;
using System.Linq;
using System.Windows;
using SelleVan.NVResources;
using System.Windows.Controls;
using System.IO;
using SelleVan.AssetsManager;
using System.Windows.Threading;
using System.ComponentModel;
using SelleVan.Assets.Interface;
using MessageBox = SelleVan.EditingUI.MessageBox;

namespace SelleVan
{
    class DropZoneDragDrop : IDragDropHandler
    {
        /// <summary>
        /// Created on the first ShowProgressDialog and nulled by CloseProgressDialog, so each drop
        /// builds a fresh dialog.
        /// </summary>
        ProgressDlg _progressDialog = null;
        /// <summary>
        /// View model bound to the progress dialog, with the same lifetime as the dialog.
        /// </summary>
        ProgressEventViewModel<int> _progressViewModel = null;
        /// <summary>
        /// Set by the dialog's cancel command and read by the worker loop and the completion
        /// handler; cleared by ResetDropData and again when the dialog opens.
        /// </summary>
        bool _bCancel = false;

        /// <summary>
        /// Holds the event args of the current drop until ResetDropData clears them.
        /// </summary>
        DragEventArgs       _dragEventArgs  = null;
        /// <summary>
        /// Bitwise union of the AssetType flags of every file OnDropped recognised; UnKnown after
        /// the scan means none was recognised.
        /// </summary>
        AssetType           _targetType     = AssetType.UnKnown;
        /// <summary>
        /// Largest video resolution seen during the scan; it is null until the worker starts and -1
        /// x -1 while no video has been found.
        /// </summary>
        VMDResolution       _maxResolution  = null;
        /// <summary>
        /// Aspect ratio of the file that set _maxResolution, kept so the two stay paired; null if
        /// no video was found.
        /// </summary>
        VMDAspectRatio      _aspectRatioOfMaxRes = null;
        /// <summary>
        /// Highest video frame rate seen; -1 means no video was found yet.
        /// </summary>
        double              _maxFrameRate   = -1;


        /// <summary>
        /// Worker created anew for each drop and discarded by ResetDropData after its handlers are
        /// detached.
        /// </summary>
        BackgroundWorker    _getMediaInfoWorker = null;
        /// <summary>
        /// Paths of the current drop; while non-null, a drop is in progress and new drops or
        /// external opens are ignored until ResetDropData clears it.
        /// </summary>
        string[]            _droppedFiles       = null;

        public DropZoneDragDrop()
        {
        }

        #region interface method
        public void OnCancelDragLeave(DragEventArgs e)
        {
        }

        /// <summary>
        /// Only drags from Explorer get the Copy effect and are marked handled; other drags are
        /// left untouched.
        /// </summary>
        public void OnDragEnter(object sender, DragEventArgs e)
        {
            if (!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        public void OnDragLeave(object sender, DragEventArgs e)
        {
            if(!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }
        }

        /// <summary>
        /// The Copy effect is set again on every move so the cursor stays the same while hovering.
        /// </summary>
        public void OnDragOver(object sender, DragEventArgs e)
        {
            if (!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        public void OnDrop(object sender, DragEventArgs e)
        {
            if (!DragDropHelper.IsFromWindowsExplorer(e))
            {
                return;
            }

            // A non-empty list means the previous drop is still being processed, so this one is
            // ignored.
            if (_droppedFiles != null && _droppedFiles.Count() > 0)
                return;

            // Clears leftovers from any earlier run before the new state is filled in.
            ResetDropData();

            _droppedFiles = DragDropHelper.GetDragFiles(e, true);
            // A missing or empty list leaves the handler idle, so a later drop is still accepted.
            if( _droppedFiles == null || _droppedFiles.Count() == 0 )
            {
                _droppedFiles = null;
                return;
            }

            _dragEventArgs = e;

            // Create backgroudnworker
            if(_getMediaInfoWorker == null)
            {
                // Handlers are attached once per worker; because ResetDropData detaches them and
                // nulls the worker, a new worker is built for every drop.
                _getMediaInfoWorker = new BackgroundWorker();
                _getMediaInfoWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GetMeidaInfo_RunWorkerCompleted);
                _getMediaInfoWorker.DoWork += new DoWorkEventHandler(GetMeidaInfo_DoWork);
                _getMediaInfoWorker.WorkerSupportsCancellation = true;
            }

            // The scan starts before the dialog appears. The dialog is queued with BeginInvoke
            // because ShowDialog blocks, and calling it directly would keep OnDrop from returning
            // until the scan ends.
            _getMediaInfoWorker.RunWorkerAsync();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(delegate()
                    {
                        ShowProgressDialog();
                    }));
        }

        /// <summary>
        /// Clears the same state that is cleared after a finished drop.
        /// </summary>
        public void Reset()
        {
            ResetDropData();
        }
        #endregion interface method

        /// <summary>
        /// Opens a '|'-separated list of paths, such as "a.mp4|b.jpg", through the same flow as a
        /// drop. Like OnDrop, it is ignored while files are still being checked.
        /// </summary>
        public void OpenMediaFilesExternally(string mediafiles)
        {
            // Unlike OnDrop, any non-null list blocks the call, even an empty one.
            if (_droppedFiles != null)
                return;

            Reset();
            // Each '|' separates one path, so "a.mp4|b.jpg" becomes two entries that stay set
            // until the completion handler resets them.
            _droppedFiles = mediafiles.Split('|');
            // Create backgroudnworker
            if (_getMediaInfoWorker == null)
            {
                _getMediaInfoWorker = new BackgroundWorker();
                _getMediaInfoWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GetMeidaInfo_RunWorkerCompleted);
                _getMediaInfoWorker.DoWork += new DoWorkEventHandler(GetMeidaInfo_DoWork);
                _getMediaInfoWorker.WorkerSupportsCancellation = true;
            }

            // Same start sequence as OnDrop: the worker runs first and the blocking progress
            // dialog is queued afterwards.
            _getMediaInfoWorker.RunWorkerAsync();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(delegate()
                    {
                        ShowProgressDialog();
                    }));
        }

        #region private method
        /// <summary>
        /// Restores every per-drop field to its starting value; the dialog and its view model are
        /// cleared separately by CloseProgressDialog.
        /// </summary>
        private void ResetDropData()
        {
            _dragEventArgs = null;
            _bCancel = false;
            _targetType = AssetType.UnKnown;
            _maxFrameRate = -1;
            _maxResolution = null;
            _aspectRatioOfMaxRes = null;
            _droppedFiles = null;

            if (_getMediaInfoWorker != null)
            {
                // Removing with a new delegate instance works because delegates for the same
                // method on the same target compare equal, so the old worker no longer calls back
                // here.
                _getMediaInfoWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(GetMeidaInfo_RunWorkerCompleted);
                _getMediaInfoWorker.DoWork -= new DoWorkEventHandler(GetMeidaInfo_DoWork);
                _getMediaInfoWorker = null;
            }
        }

        /// <summary>
        /// Runs after OnDropped finishes or is cancelled. All UI work is queued on the application
        /// dispatcher, and every return path ends in ResetDropData.
        /// </summary>
        private void GetMeidaInfo_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(delegate()
                {
                    // Closing the dialog ends the modal ShowDialog call made in
                    // ShowProgressDialog.
                    CloseProgressDialog();

                    if (_bCancel)
                    {
                        ResetDropData();
                        return;
                    }

                    // Nothing recognised: the failure message lists every dropped file name.
                    if( _targetType == AssetType.UnKnown ) // no valid files.
                    {
                        ShowImportFailedMessage();

                        ResetDropData();
                        return;
                    }

                    // Music or photos force an editing project. Otherwise the configured DropZone
                    // project type is used, and the user is asked when that type is Unset.
                    DropZoneProjectType finalType = DropZoneProjectType.Unset;
                    // If user has music or photos, we open a new editing project.
                    if ((_targetType & AssetType.Music) == AssetType.Music ||
                        (_targetType & AssetType.Photo) != 0 )
                    {
                        finalType = DropZoneProjectType.EllemexEDIT;
                    }
                    else if(AppSolution.Configuration.DropZone.DropZoneProjectType == DropZoneProjectType.Unset)
                    {
                        // ask which project type to open

                        ProjectTypeSelectionDlg dlg = new ProjectTypeSelectionDlg();
                        // A false or null result, from Cancel or closing the window, abandons the
                        // drop.
                        bool? dialogResult = dlg.ShowDialog();

                        if (dialogResult != null && dialogResult == true)
                        {
                            finalType = dlg.DropZoneProjectType;
                        }
                        else // user close or cancel project selection dialog
                        {
                            ResetDropData();
                            return;
                        }
                    }
                    else
                    {
                        finalType = AppSolution.Configuration.DropZone.DropZoneProjectType;
                    }

                    // For example, a drop of a 1280x720 video and an mp3 gets 1920x1080 at 16:9
                    // from the first branch, while a drop with only photos gets 720x480 at 4:3.
                    if (finalType == DropZoneProjectType.EllemexEDIT)
                    {
                        DropZoneTimelineSetting setting = new DropZoneTimelineSetting();

                        // OnDropped starts _maxResolution at -1 x -1, so a music drop with no
                        // video has Width -1 and also takes this branch.
                        if ((_targetType & AssetType.Music) == AssetType.Music && _maxResolution.Width <= 1920 )
                        {
                            setting.Resolution = VMDResolution.FromInt(1920, 1080);
                            setting.AspectRatio = VMDAspectRatio.From16x9();
                        }
                        else if ((_targetType & AssetType.Video) != AssetType.Video && (_targetType & AssetType.Music) != AssetType.Music)
                        {
                            // For photos only, we use SD NTSC mode
                            setting.Resolution = VMDResolution.FromInt(720, 480);
                            // The remaining branch covers drops with video and no music, and music
                            // drops whose largest video is wider than 1920.
                            setting.AspectRatio = VMDAspectRatio.From4x3();
                        }
                        else
                        {
                            // Otherwise, we use the maximal video resolution as the default one.
                            if (_maxResolution.Width > 0)
                            {
                                // A width of zero or less, such as the -1 start value, keeps the
                                // setting's own default resolution.
                                setting.Resolution = _maxResolution;
                            }

                            // For frame rate
                            setting.FrameRate = VMDFrameRate.FromDouble(_maxFrameRate);

                            if (_aspectRatioOfMaxRes != null)
                            {
                                setting.AspectRatio = _aspectRatioOfMaxRes;
                            }
                        }

                        // The setting is published in the static slot only for the duration of
                        // SwitchEditingMode and cleared right after it.
                        TimelineSetting.DropZoneTimelineSetting = setting;

                        SwitchEditingMode();

                        // reset setting after switching editing mode
                        TimelineSetting.DropZoneTimelineSetting = null; 
                    }
                    else
                    {
                        // Any other project type, whether chosen in the dialog or taken from the
                        // configuration, opens authoring.
                        SwitchAuthoringMode();
                    }

                    // Reached after either mode switch, so the next drop starts from clean state.
                    ResetDropData();
                }));
        }

        /// <summary>
        /// Runs on the worker's thread-pool thread, so the scan stays off the UI thread.
        /// </summary>
        private void GetMeidaInfo_DoWork(object sender, DoWorkEventArgs e)
        {
            OnDropped(e);
        }

        /// <summary>
        /// Scans every dropped path and skips unreadable or unrecognised files, so one bad file
        /// does not stop the rest.
        /// </summary>
        private void OnDropped(DoWorkEventArgs e)
        {
            AssetId assetId = null;
            // Starting at -1 x -1 makes any real video resolution compare greater, so the first
            // video always sets the maximum and its aspect ratio.
            _maxResolution = VMDResolution.FromInt(-1, -1);
            bool hasQuickTimeErrorShowed = false;

            foreach (string fileName in _droppedFiles)
            {
                // Returning here on _bCancel is enough, because the completion handler checks the
                // same flag and abandons the drop.
                if (_bCancel)
                {
                    return;
                }
                
                // cancelling async operations while they are running and processing stuff
                // means trying to cancel the task. we cant do that through the Task classes.
                // the way to do it without threads is to use the
                // BackgroundWorker.CancellationPending flag, and making sure that the computation
                // in the body of background does deal with it accordingly, if it is set.
                // It can be checked by the body code - we see that here.
                if (_getMediaInfoWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                try
                {
                    try
                    {
                        assetId = LibraryHelper.GetMediaAssetRapidly(fileName);
                    }
                    catch (LackDecoderException)
                    {
                        // The decoder warning is marshalled to the UI thread and, through the
                        // captured hasQuickTimeErrorShowed flag, shown at most once per scan.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                            new Action(delegate()
                            {
                                if (!hasQuickTimeErrorShowed)
                                {
                                    hasQuickTimeErrorShowed = true;

                                    StackPanel panel = new StackPanel()
                                    {
                                        Children = 
                                        { 
                                            new TextBlock()
                                            {
                                                Text = Strings.EditingUIQuickTimeNeed, TextWrapping = TextWrapping.Wrap
                                            }
                                        }
                                    };

                                    MessageBox.Show(panel, Strings.EditingUIDialogSelleVan, MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                                }
                            }));
                    }


                    // A null result means the file is not a recognised media asset; it is skipped
                    // and the collected values are unchanged.
                    if (assetId == null)
                    {
                        continue; 
                    }

                    // Flags accumulate across files: a video and a photo leave both the Video and
                    // Photo bits set.
                    _targetType |= assetId.Type;

                    if( (assetId.Type & AssetType.Video) == AssetType.Video )
                    {
                        double frameRate = assetId.MediaAsset.FrameRate.DoubleValue;
                        if (frameRate > _maxFrameRate)
                        {
                            _maxFrameRate = frameRate;
                        }

                        // Resolution and aspect ratio are taken from the same file so they stay
                        // paired.
                        if (assetId.MediaAsset.Resolution > _maxResolution)
                        {
                            _maxResolution = assetId.MediaAsset.Resolution;
                            _aspectRatioOfMaxRes = assetId.MediaAsset.AspectRatio;
                        }
                    }

                }
                catch( Exception ex )
                {
                    // Any other failure is only traced, and the loop moves on to the next file.
                    NVTrace.ErrorOutput("DropZone exception:  {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Records analytics events, hands the dropped paths to the editing view as pre-added
        /// files, then sends the command that moves from home to editing.
        /// </summary>
        private void SwitchEditingMode()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use dropzone > switching to editing", 
                "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General",  "Home screen");

            EditingViewSolution.Manager.SetPreAddedFiles(_droppedFiles);
            AMCMethods.CommandHandler(AMCCommandId.Home2EditingCommand, System.IntPtr.Zero, System.IntPtr.Zero);
        }

        /// <summary>
        /// Records analytics events, passes all dropped paths to the native side as page data, then
        /// asks for a disc format.
        /// </summary>
        private void SwitchAuthoringMode()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Use dropzone > switching to authoring",
                "Authoring", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");

            // add page data
            string fileMultiBytes = _droppedFiles[0];
            // Paths are joined with CRLF, so ["a.mp4","b.mp4"] becomes "a.mp4\r\nb.mp4". The list
            // is never empty here, because a project type is only chosen after at least one file
            // was recognised.
            for (int i = 1; i < _droppedFiles.Length; ++i )
                fileMultiBytes += "\r\n" + _droppedFiles[i];
            // StringToHGlobalUni copies the joined paths into unmanaged memory as UTF-16 and
            // passes the pointer as the command's first parameter.
            AMCMethods.CommandHandler(AMCCommandId.AddPageData, System.Runtime.InteropServices.Marshal.StringToHGlobalUni(fileMultiBytes), System.IntPtr.Zero);


            // we should prompt user to select disc format.
            DiscFormatSelectionDlg discFormatDlg = new DiscFormatSelectionDlg(DiscFormatDlgType.NewProject);
            bool? discResult = discFormatDlg.ShowDialog();
            // Closing or cancelling the format dialog sends AddPageData again with a zero pointer.
            if (discResult == null || discResult == false)
            {
                AMCMethods.CommandHandler(AMCCommandId.AddPageData, System.IntPtr.Zero, System.IntPtr.Zero);
                return;
            }
        }

        /// <summary>
        /// Builds or reuses the indeterminate, cancellable progress dialog and shows it modally;
        /// the call blocks on the UI thread until CloseProgressDialog closes the dialog.
        /// </summary>
        private void ShowProgressDialog()
        {
            // Cleared again before the dialog opens, so only a cancel made in this dialog counts.
            _bCancel = false;

            if (_progressViewModel == null)
            {
                _progressViewModel = new ProgressEventViewModel<int>(0, 100);
                _progressViewModel.IsCancelEnabled = true;
                _progressViewModel.IsIndeterminate = true;
            }

            _progressViewModel.CancelCommand = new DelegateCommand<object>(new Action<object>(OnCancel));
            _progressViewModel.Value = 0;

            if (_progressDialog == null)
            {
                _progressDialog = new ProgressDlg();
                _progressDialog.DataContext = _progressViewModel;
            }

            _progressDialog.IsFinished = false;
            _progressDialog.ShowDialog();
        }

        /// <summary>
        /// Both fields are nulled, so the next ShowProgressDialog builds a new dialog and view
        /// model.
        /// </summary>
        private void CloseProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.IsFinished = true;
                _progressDialog.Close();
            }
            _progressDialog = null;
            _progressViewModel = null;
        }

        /// <summary>
        /// Sets the flag first so both the worker loop and the completion handler see it.
        /// CancelAsync only raises CancellationPending, which OnDropped checks once per file.
        /// </summary>
        private void OnCancel(object param)
        {
            _bCancel = true;
            if(_getMediaInfoWorker != null && _getMediaInfoWorker.IsBusy )
            {
                _getMediaInfoWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Shown when no file was recognised; it lists every dropped name without its folder, e.g.
        /// "&lt;prefix&gt; a.mp4, b.txt".
        /// </summary>
        void ShowImportFailedMessage()
        {
            // Without dropped paths there is nothing to report.
            if (_droppedFiles == null || _droppedFiles.Length <= 0)
                return;

            string failedFilesString = Strings.EditingUIUnableToInsert + " " + System.IO.Path.GetFileName(_droppedFiles[0]);
            for (int i = 1; i < _droppedFiles.Length; ++i)
            {
                failedFilesString += ", " + Path.GetFileName(_droppedFiles[i]);
            }

            StackPanel panel = new StackPanel()
            {
                Children = 
                { 
                    new TextBlock()
                    {
                        Text = failedFilesString, TextWrapping = TextWrapping.Wrap
                    }
                }
            };

            MessageBox.Show(panel, Strings.EditingUIDialogSelleVan, MessageBoxButtons.OK, MessageBoxImage.Error);
        }
        #endregion private method
    }
}
