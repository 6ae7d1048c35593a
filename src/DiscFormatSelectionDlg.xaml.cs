/*
 * Lets the user pick a disc format and medium, then either prepares a new burn project or converts
 * the current project to the chosen format. The constructor reads license and permission flags
 * through Init before InitializeComponent, and the XAML binds to the dialog itself for the project
 * type, the AVCHD and DVD modes, their option lists and those flags. On OK, BurnVideoData dialogs
 * log analytics events and send a ProjectSetThumbnail or NotifyMediumSelection command.
 * SwitchDiscFormat dialogs instead run the conversion on a BackgroundWorker behind a modal
 * progress dialog. The worker's result is kept in _switchDiscFormatSucceed and read back on the UI
 * thread once the work completes.
 */
using SelleVan.Common;
using SelleVan.EditingUI;
using SelleVan.NVResources;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan
{
    /// <summary>
    /// Interaction logic for DiscFormatSelectionDlg.xaml
    /// </summary>
    public partial class DiscFormatSelectionDlg : Ellemex.Framework.UXLibrary.Controls.ToolWindow
    {
        /// <summary>
        /// Defaults to AM_AVCHD_DISC, set in Init, and is sent as the second command argument for
        /// AVCHD projects.
        /// </summary>
        private AVCHDMedium_Mode _avchdMode;
        /// <summary>
        /// Holds the display text of the chosen DVD entry, not an enum. OKButton_Click and
        /// SwitchDiscFormat_DoWork compare it with Strings.StartPageDVD and
        /// Strings.StartPageminiDVD to pick the command.
        /// </summary>
        private string _dvdMode;
        private ObservableCollection<AVCHDMedium_Mode> _avchdOptions;
        private ObservableCollection<string> _dvdOptions;
        /// <summary>
        /// Chooses between the burn path and the format-switch path in OKButton_Click, and decides
        /// whether DVDOptions lists DVD-RAM drives.
        /// </summary>
        private DiscFormatDlgType _type;
        /// <summary>
        /// Written on the worker thread by SwitchDiscFormat_DoWork and read on the UI thread after
        /// completion; it stays false when no switch command runs.
        /// </summary>
        private bool _switchDiscFormatSucceed;
        /// <summary>
        /// Non-null only while the modal progress dialog exists; CloseProgressDialog resets both
        /// fields.
        /// </summary>
        private ProgressDlg _progressDialog = null;
        private ProgressEventViewModel<int> _progressViewModel = null;

        public DiscFormatSelectionDlg(DiscFormatDlgType type)
        {
            // _type is set before InitializeComponent because the DVDOptions getter reads it when
            // the bindings first evaluate.
            _type = type;
            // Init fills the auto-properties before InitializeComponent so the bindings see their
            // final values on first read.
            Init();
            this.DataContext = this;
            InitializeComponent();

            Owner = AppSolution.MainWindow;
        }

        /// <summary>
        /// Defaults to PT_DVD; both OKButton_Click and the worker branch on this value.
        /// </summary>
        public static readonly DependencyProperty SelectedProjectTypeProperty =
            DependencyProperty.Register("SelectedProjectType", typeof(ProjectType),
            typeof(DiscFormatSelectionDlg), new UIPropertyMetadata(ProjectType.PT_DVD));

        public ProjectType SelectedProjectType
        {
            get { return (ProjectType)GetValue(SelectedProjectTypeProperty); }
            set { SetValue(SelectedProjectTypeProperty, value); }
        }

        public AVCHDMedium_Mode AVCHDMode
        {
            get { return _avchdMode; }
            set { _avchdMode = value; }
        }

        public string DVDMode
        {
            get { return _dvdMode; }
            set { _dvdMode = value; }
        }

        public ObservableCollection<AVCHDMedium_Mode> AVCHDOptions
        {
            get
            {
                // Built on first read; the four AVCHD media are offered regardless of license.
                if (_avchdOptions == null)
                {
                    _avchdOptions = new ObservableCollection<AVCHDMedium_Mode>
                    {
                        AVCHDMedium_Mode.AM_AVCHD_DISC,
                        AVCHDMedium_Mode.AM_AVCHD_FOLDER,
                        AVCHDMedium_Mode.AM_AVCHD_SD,
                        AVCHDMedium_Mode.AM_AVCHD_SDHC
                    };
                }
                return _avchdOptions;
            }
        }

        public ObservableCollection<string> DVDOptions
        {
            get
            {
                // Built on first read and cached, so the entries reflect permissions and attached
                // drives at that moment.
                if (_dvdOptions == null)
                {
                    _dvdOptions = new ObservableCollection<string>();
                    if (DocTypePermission.IsDVDVideoEnabled())
                    {
                        _dvdOptions.Add(Strings.StartPageDVD);

                    }
                    // Only burn dialogs list editable DVD drives.
                    if (_type == DiscFormatDlgType.BurnVideoData)
                    {
                        if (DocTypePermission.IsDVDVREnabled())
                        {
                            var drvList = AMCMethods.ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.DEV_DVDRAM, "DISC");
                            // With one drive the entry is the drive letter followed by the
                            // editable DVD text. With several drives, each entry also carries the
                            // device name in parentheses so the entries stay distinct. With no
                            // drives, nothing is added.
                            if (drvList.Count == 1)
                            {
                                _dvdOptions.Add(String.Format("{0}{1}", drvList[0].DriveLetter, Strings.StartPageEditableDVD));
                            }
                            else
                            {
                                foreach (var d in drvList)
                                {
                                    _dvdOptions.Add(String.Format("{0}{1} ({2})", d.DriveLetter, Strings.StartPageEditableDVD, d.DeviceName));
                                }
                            }
                        }
                    }
                    if (DocTypePermission.IsMiniDVDEnabled())
                    {
                        _dvdOptions.Add(Strings.StartPageminiDVD);
                    }
                }
                return _dvdOptions;
            }
        }

        public bool IsDVDVideoEnabled
        {
            get;
            private set;
        }

        public bool IsAVCHDEnabled
        {
            get;
            private set;
        }

        public bool IsBluRayEnabled
        {
            get;
            private set;
        }

        public bool IsSuperVCDEnabled
        {
            get;
            private set;
        }

        public bool IsVCDEnabled
        {
            get;
            private set;
        }

        public bool IsAVCHDLimited
        {
            get;
            private set;
        }

        public bool IsBluRayLimited
        {
            get;
            private set;
        }

        public bool IsDVDVideoLimited
        {
            get;
            private set;
        }

        /// <summary>
        /// Makes the two combo boxes equally wide after layout; for example, ActualWidths of 120
        /// and 150 both become 150.
        /// </summary>
        private void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
            if (AVCHDOptionsComboBox != null && DVDOptionsComboBox != null)
            {
                if (AVCHDOptionsComboBox.ActualWidth != DVDOptionsComboBox.ActualWidth)
                {
                    double maxWidth = Math.Max(AVCHDOptionsComboBox.ActualWidth, DVDOptionsComboBox.ActualWidth);
                    if (maxWidth > 0)
                    {
                        AVCHDOptionsComboBox.Width = DVDOptionsComboBox.Width = maxWidth;
                    }
                }
            }

        }

        /// <summary>
        /// Resets the modes to AVCHD disc and standard DVD and reads the license flags once for the
        /// dialog's lifetime.
        /// </summary>
        private void Init()
        {
            _avchdMode = AVCHDMedium_Mode.AM_AVCHD_DISC;
            _dvdMode = Strings.StartPageDVD;
            IsAVCHDEnabled = DocTypePermission.IsAVCHDEnabled();
            IsBluRayEnabled = DocTypePermission.IsBluRayEnabled();
            IsDVDVideoEnabled = DocTypePermission.IsDVDVideoEnabled();
            // A non-zero maximum project length counts as enabled. Super VCD needs both the VCD
            // and the DVD limits, so a VCD limit with a DVD limit of 0 shows VCD only.
            bool VCD = LicenseHelper.GetLimitationGlobalValue(Ellemex.License.LicenseLimitationId.VIDEO_MaxProjectLengthVCD, false) != 0;
            bool SVCD = LicenseHelper.GetLimitationGlobalValue(Ellemex.License.LicenseLimitationId.VIDEO_MaxProjectLengthDVD, false) != 0;
            IsSuperVCDEnabled = VCD && SVCD;  //only show this option when svcd is availiable
            IsVCDEnabled = VCD;  //only show this option when vcd is availiable

            // The Limited flags mark formats that show an upgrade icon; OKButton_Click keeps the
            // dialog open for them.
            IsAVCHDLimited = LicenseHelper.IsShowUpgradeIcon(Ellemex.License.LicenseLimitationId.VIDEO_MaxProjectLengthAVCHD);
            IsBluRayLimited = LicenseHelper.IsShowUpgradeIcon(Ellemex.License.LicenseLimitationId.VIDEO_MaxProjectLengthBD);
            IsDVDVideoLimited = LicenseHelper.IsShowUpgradeIcon(Ellemex.License.LicenseLimitationId.VIDEO_MaxProjectLengthDVD);

            _switchDiscFormatSucceed = false;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // canUpgrade becomes true only when the selected type is AVCHD, Blu-ray or DVD and
            // that type is marked Limited; other types never set it.
            bool canUpgrade = false;
            if (SelectedProjectType == ProjectType.PT_AVCHDDVD)
            {
                if (IsAVCHDLimited)
                {
                    canUpgrade = true;
                }
            }
            else if (SelectedProjectType == ProjectType.PT_BRD)
            {
                if (IsBluRayLimited)
                {
                    canUpgrade = true;
                }
            }
            else if (SelectedProjectType == ProjectType.PT_DVD)
            {
                if (IsDVDVideoLimited)
                {
                    canUpgrade = true;
                }
            }

            // The dialog closes with a true result only for formats without the upgrade mark;
            // execution continues to the commands below in both cases.
            if (!canUpgrade)
            {
                DialogResult = true;
                Close();
            }

            if (_type == DiscFormatDlgType.BurnVideoData)
            {
                if (SelectedProjectType == ProjectType.PT_AVCHDDVD)
                {
                    // The level 3 analytics label depends on the AVCHD medium and is followed by
                    // the level 2 and level 1 events.
                    switch (AVCHDMode)
                    {
                        case AVCHDMedium_Mode.AM_AVCHD_DISC:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - DVD", "Burn AVCHD", "Home screen");

                            break;
                        case AVCHDMedium_Mode.AM_AVCHD_FOLDER:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Hard Drive folder", "Burn AVCHD", "Home screen");

                            break;
                        case AVCHDMedium_Mode.AM_AVCHD_SD:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Memory Stick", "Burn AVCHD", "Home screen");
                            break;
                        case AVCHDMedium_Mode.AM_AVCHD_SDHC:
                            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - SD Card", "Burn AVCHD", "Home screen");
                            break;
                        default:
                            break;
                    }

                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn AVCHD", "Burn Video Disc", "Home screen");
                    GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");

                    // Project type and AVCHD medium are passed as IntPtr arguments.
                    AMCMethods.CommandHandler(AMCCommandId.ProjectSetThumbnail, (IntPtr)SelectedProjectType, (IntPtr)AVCHDMode);
                }
                else if (SelectedProjectType == ProjectType.PT_DVD)
                {
                    // DVD entries are matched by their display text. Standard DVD and mini DVD map
                    // to project types with MDM_OFF, and any other entry is an editable DVD drive.
                    if (DVDMode == Strings.StartPageDVD)
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn DVD-Video", "Burn Video Disc", "Home screen");
                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");

                        AMCMethods.CommandHandler(AMCCommandId.ProjectSetThumbnail, (IntPtr)ProjectType.PT_DVD, (IntPtr)MiniDVDMode.MDM_OFF);
                    }
                    else if (DVDMode == Strings.StartPageminiDVD)
                    {
                        AMCMethods.CommandHandler(AMCCommandId.ProjectSetThumbnail, (IntPtr)ProjectType.PT_MINIDVD, (IntPtr)MiniDVDMode.MDM_OFF);

                    }
                    else
                    {
                        // Sends the first character of the entry, which for the editable DVD
                        // entries built in DVDOptions is the start of the drive letter; an entry
                        // beginning with E sends 'E'.
                        AMCMethods.CommandHandler(AMCCommandId.NotifyMediumSelection, (IntPtr)DVDMode[0]);
                    }
                }
                else if (SelectedProjectType == ProjectType.PT_BRD)
                {
                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn Blu-ray", "Burn Video Disc", "Home screen");
                    GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
                    AMCMethods.CommandHandler(AMCCommandId.ProjectSetThumbnail, (IntPtr)SelectedProjectType, IntPtr.Zero);
                }
                else
                {
                    // other cases
                    AMCMethods.CommandHandler(AMCCommandId.ProjectSetThumbnail, (IntPtr)SelectedProjectType, IntPtr.Zero);
                }
            }
            else
            {
                // Dialog types other than burn and switch do nothing further here.
                if (_type == DiscFormatDlgType.SwitchDiscFormat)
                {
                    ShowProgressDialog();
                }
            }
        }

        /// <summary>
        /// Starts the worker first, then blocks in ShowDialog until CloseProgressDialog runs from
        /// the completion handler.
        /// </summary>
        private void ShowProgressDialog()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(SwitchDiscFormat_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SwitchDiscFormat_RunWorkerCompleted);
            worker.RunWorkerAsync();

            // The null check keeps a second progress dialog from opening while one exists.
            if (_progressDialog == null)
            {
                // The range is 0 to 100, but the bar is indeterminate and not cancellable, since
                // the worker reports no progress.
                _progressViewModel = new ProgressEventViewModel<Int32>(0, 100);
                _progressViewModel.IsCancelEnabled = false;
                _progressViewModel.IsIndeterminate = true;

                _progressDialog = new ProgressDlg();
                _progressDialog.DataContext = _progressViewModel;
                _progressDialog.IsFinished = false;

                _progressDialog.SourceInitialized += _progressDialog_SourceInitialized;
                // ShowDialog runs a nested message loop, so the worker's dispatcher calls and the
                // completion handler can run on the UI thread meanwhile.
                _progressDialog.ShowDialog();
            }
        }

        private void SwitchDiscFormat_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closing is queued at Background priority, so it runs within the modal loop of
            // ShowDialog even if the work ends before the dialog appears. NotifyDiscFormatChanged
            // is sent only after a successful switch.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    CloseProgressDialog();
                    if (_switchDiscFormatSucceed)
                    {
                        AMCMethods.CommandHandler(AMCCommandId.NotifyDiscFormatChanged);
                    }
                }));

            // Detaching both handlers leaves the finished worker with no reference back to the
            // dialog.
            var worker = sender as BackgroundWorker;
            if (worker != null)
            {
                worker.DoWork -= new DoWorkEventHandler(SwitchDiscFormat_DoWork);
                worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(SwitchDiscFormat_RunWorkerCompleted);
            }
        }

        private void SwitchDiscFormat_DoWork(object sender, DoWorkEventArgs e)
        {
            ProjectType projType = ProjectType.PT_UNKNOWN;

            // SelectedProjectType is a dependency property, so it is read through the UI
            // dispatcher; projType stays PT_UNKNOWN if that read does not happen.
            Application.Current.Dispatcher.TryInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                projType = SelectedProjectType;
            }));

            if (projType == ProjectType.PT_AVCHDDVD)
            {
                // AVCHDMode and DVDMode are plain fields and are read directly on the worker
                // thread.
                _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)projType, (IntPtr)AVCHDMode);
            }
            else if (projType == ProjectType.PT_DVD)
            {
                // An editable DVD drive entry matches neither branch, so no switch command runs
                // and _switchDiscFormatSucceed keeps its value.
                if (DVDMode == Strings.StartPageDVD)
                {
                    _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)ProjectType.PT_DVD, (IntPtr)MiniDVDMode.MDM_OFF);
                }
                else if (DVDMode == Strings.StartPageminiDVD)
                {
                    _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)ProjectType.PT_MINIDVD, (IntPtr)MiniDVDMode.MDM_OFF);
                }
            }
            else // other cases
            {
                // Blu-ray, unknown and any other types pass MDM_OFF as the second argument.
                _switchDiscFormatSucceed = AMCMethods.CommandHandler(AMCCommandId.SwitchDiscFormat, (IntPtr)projType, (IntPtr)MiniDVDMode.MDM_OFF);
            }
        }

        private void CloseProgressDialog()
        {
            if (_progressDialog != null)
            {
                // Detaches the handler and marks the dialog finished before closing it.
                _progressDialog.SourceInitialized -= _progressDialog_SourceInitialized;
                _progressDialog.IsFinished = true;
                _progressDialog.Close();
            }

            // Clearing both fields lets a later ShowProgressDialog build a fresh dialog.
            _progressDialog = null;
            _progressViewModel = null;
        }

        /// <summary>
        /// Subscribed in ShowProgressDialog and removed in CloseProgressDialog; the handler does
        /// nothing.
        /// </summary>
        private void _progressDialog_SourceInitialized(object sender, EventArgs e)
        {
        }
    }
}
