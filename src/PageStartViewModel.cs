/*
 * Backs a start page whose menus are collections of MenuItemSource, each tied to a command on this
 * view model. Every command forwards to AMCMethods.CommandHandler with an AMCCommandId, and most
 * also log analytics events first. The three fixed menus are built in the constructor. The
 * "continue" and "start new" pairs are built per page state in SetMenuState, which stores the
 * state before calling UpdateMenuStatus. UpdateMenuStatus reads the enable results for that state,
 * copies them into the can-execute flags and then into the matching menu items. Disc-device
 * submenus are filled later on the dispatcher, so their entries have no command until that queued
 * work runs.
 */
using Ellemex.License;
using SelleVan.Common;
using SelleVan.EditingUI;
using SelleVan.NVResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using LicenseHelper = SelleVan.Common.LicenseHelper;

namespace SelleVan
{
    /// <summary>
    /// Holds the page state in _startPageType. That state decides which menus ContinueMenu and
    /// StartNewMenu expose, which enable results UpdateMenuStatus asks for, and which analytics
    /// labels the command handlers send.
    /// </summary>
    public class PageStartViewModel : TreeViewItemViewModel
    {
        #region Properties

        /// <summary>
        /// Read and written through the inherited GetValue/SetValue on ProjectNameProperty. With no
        /// default in the metadata, it starts as null until something assigns it.
        /// </summary>
        public string ProjectName
        {
            get { return (string)GetValue(ProjectNameProperty); }
            set { SetValue(ProjectNameProperty, value); }
        }

        /// <summary>
        /// Stored in IsRecentProjectsVisibleProperty, whose metadata default is true, so the
        /// recent-projects area is shown until something sets this to false.
        /// </summary>
        public bool IsRecentProjectsVisible
        {
            get { return (bool)GetValue(IsRecentProjectsVisibleProperty); }
            set { SetValue(IsRecentProjectsVisibleProperty, value); }
        }

        /// <summary>
        /// The field behind this is replaced with a new collection each time CreateNormalMenu runs,
        /// which then raises a change for this name so bindings pick up the new instance.
        /// </summary>
        public ObservableCollection<MenuItemSource> CaptureImportMenu
        {
            get { return _captureImportMenu; }
        }

        public ObservableCollection<MenuItemSource> EditMenu
        {
            get { return _editMenu; }
        }

        public ObservableCollection<MenuItemSource> CreateExportMenu
        {
            get { return _createExportMenu; }
        }

        /// <summary>
        /// Assigned only in SetMenuState, from the collection pair that matches the chosen state.
        /// No change notification is raised here, and in NormalMenu state the previous values are
        /// kept.
        /// </summary>
        public ObservableCollection<MenuItemSource> ContinueMenu { get; internal set; }
        public ObservableCollection<MenuItemSource> StartNewMenu { get; internal set; }


        /// <summary>
        /// Returns the shared SingletonObject instance, so every start page view model sees the
        /// same recent-project list.
        /// </summary>
        public RecentProjectsManager RecentProjectsManager
        {
            get { return SingletonObject<RecentProjectsManager>.Instance; }
        }

        /// <summary>
        /// The setter raises a change for this name. PageActived later casts the value to
        /// DropZoneDragDrop, so anything assigned here must be that concrete type or PageActived
        /// will throw.
        /// </summary>
        public IDragDropHandler DropZoneDragDrop
        {
            get { return _dropZoneDragDropHandler; }
            set
            {
                _dropZoneDragDropHandler = value;
                OnPropertyChanged("DropZoneDragDrop");
            }
        }

        /// <summary>
        /// Set by DetermineDropLabel in the constructor and not changed afterwards, since the
        /// setter is private.
        /// </summary>
        public bool UseDropLabelImage
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled once by CheckContentIntalled in the constructor, from the QUERY_CONTENT_INSTALLED
        /// command result, and not refreshed afterwards.
        /// </summary>
        public bool IsContentInstalled { get; private set; } = false;

        #endregion Properties

        #region DependencyProperty

        /// <summary>
        /// ProjectName has no default, so it reads null until a value is assigned.
        /// </summary>
        public static readonly DependencyProperty ProjectNameProperty = DependencyProperty.Register("ProjectName", typeof(string), typeof(PageStartViewModel), new UIPropertyMetadata());
        /// <summary>
        /// The default of true is what makes IsRecentProjectsVisible start out visible.
        /// </summary>
        public static readonly DependencyProperty IsRecentProjectsVisibleProperty = DependencyProperty.Register("IsRecentProjectsVisible", typeof(bool), typeof(PageStartViewModel), new UIPropertyMetadata(true));

        #endregion DependencyProperty

        #region Commands

        /// <summary>
        /// Created on the first read of IMakeMovieOrSlideShowCommand and reused on later reads.
        /// Every command property in this class follows this pattern.
        /// </summary>
        private CompositeCommand _makeMovieOrSlideShowCommand;

        /// <summary>
        /// The first read creates a CompositeCommand and registers one DelegateCommand in it. Later
        /// reads return that same instance, so every menu item bound to it shares one command
        /// object.
        /// </summary>
        public ICommand IMakeMovieOrSlideShowCommand
        {
            get
            {
                if (_makeMovieOrSlideShowCommand == null)
                {
                    _makeMovieOrSlideShowCommand = new CompositeCommand();
                    // The child command is registered under this instance's hash code as its key.
                    // Each command property in the class uses this same key for its single child.
                    _makeMovieOrSlideShowCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        MakeMovieOrSlideShow();
                    }));
                }

                return _makeMovieOrSlideShowCommand;
            }
        }

        /// <summary>
        /// Unlike the express and advanced paths, this one does not set LastProjectMode before
        /// switching to the edit view, so whatever mode was stored earlier stays in effect.
        /// </summary>
        private void MakeMovieOrSlideShow()
        {
            AMCMethods.CommandHandler(AMCCommandId.SWITCH_TO_EDIT_VIEW);
        }

        private CompositeCommand _makeExpressMovieCommand;

        /// <summary>
        /// The slide show item and the express movie item both bind this one command, and each
        /// passes its own label string as the command parameter. The lambda reads that parameter
        /// only to pick the analytics label; both paths end in MakeExpressMovie.
        /// </summary>
        public ICommand IMakeExpressMovieCommand
        {
            get
            {
                if (_makeExpressMovieCommand == null)
                {
                    _makeExpressMovieCommand = new CompositeCommand();
                    _makeExpressMovieCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        // The parameter is cast to string and compared with the slide show label.
                        // For example, the item built with Strings.StartPageMakeSlideShow logs
                        // "Make Slide Show". Any other string, including the express movie label,
                        // logs "Make Express Movie". In CaptureToHardDiscContinueMenu state both
                        // log the capture-then-edit event instead.
                        if (Strings.StartPageMakeSlideShow.Equals((string)param))
                        {
                            if (this._startPageType == StartPageType.CaptureToHardDiscContinueMenu)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > editing", "Editing", "Home screen");
                                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                            }
                            else
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Make Slide Show", "Editing", "Home screen");
                                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                            }
                        }
                        else
                        {
                            if(this._startPageType == StartPageType.CaptureToHardDiscContinueMenu)
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > editing", "Editing", "Home screen");
                                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                            }
                            else
                            {
                                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Make Express Movie", "Editing", "Home screen");
                                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
                            }
                        }

                        MakeExpressMovie();
                    }));
                }

                return _makeExpressMovieCommand;
            }
        }

        /// <summary>
        /// The project mode is stored before the view switch, so the edit view reads Express when
        /// it opens.
        /// </summary>
        private void MakeExpressMovie()
        {
            AppSolution.Configuration.Timeline.LastProjectMode = ProjectMode.Express;
            AMCMethods.CommandHandler(AMCCommandId.SWITCH_TO_EDIT_VIEW);
        }

        private CompositeCommand _makeAdvancedMovieCommand;

        public ICommand IMakeAdvancedMovieCommand
        {
            get
            {
                if (_makeAdvancedMovieCommand == null)
                {
                    _makeAdvancedMovieCommand = new CompositeCommand();
                    _makeAdvancedMovieCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        MakeAdvancedMovie();
                    }));
                }

                return _makeAdvancedMovieCommand;
            }
        }

        /// <summary>
        /// Logs the capture-then-edit analytics events when the page is in
        /// CaptureToHardDiscContinueMenu state, and the advanced-movie events otherwise. It then
        /// queries a license limitation, records Advance as the last project mode and switches to
        /// the edit view, in that order.
        /// </summary>
        private void MakeAdvancedMovie()
        {
            if (this._startPageType == StartPageType.CaptureToHardDiscContinueMenu)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > editing", "Editing", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
            }
            else
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Make Advanced Movie", "Editing", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
            }

            // Cast from a literal id. The returned value is discarded; the call only runs before
            // the mode is stored.
            LicenseHelper.GetLimitationValue((LicenseLimitationId)501, false, true);

            AppSolution.Configuration.Timeline.LastProjectMode = ProjectMode.Advance;

            AMCMethods.CommandHandler(AMCCommandId.SWITCH_TO_EDIT_VIEW);
        }

        private CompositeCommand _startNewProjectCommand;

        public ICommand IStartNewProjectCommand
        {
            get
            {
                if (_startNewProjectCommand == null)
                {
                    _startNewProjectCommand = new CompositeCommand();
                    _startNewProjectCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartNewProject();
                    }));
                }

                return _startNewProjectCommand;
            }
        }

        /// <summary>
        /// Sends START_NEW_PROJECT with no analytics. This is the action behind the "start new"
        /// entry that AppendMakeMovieMenu adds in NewMakeMovie mode.
        /// </summary>
        private void StartNewProject()
        {
            AMCMethods.CommandHandler(AMCCommandId.START_NEW_PROJECT);
        }

        private CompositeCommand _openEllemexVideoProjectCommand;

        public ICommand IOpenEllemexVideoProjectCommand
        {
            get
            {
                if (_openEllemexVideoProjectCommand == null)
                {
                    _openEllemexVideoProjectCommand = new CompositeCommand();
                    _openEllemexVideoProjectCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        OpenEllemexVideoProject();
                    }));
                }

                return _openEllemexVideoProjectCommand;
            }
        }

        /// <summary>
        /// Logs one level-3 event and sends OPEN_PROJECT_AUTO. It is reused by the open-project
        /// entry in the normal edit menu and in each start-new menu.
        /// </summary>
        private void OpenEllemexVideoProject()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 3", "Open Ellemex Video project", "General", "Home screen");
            AMCMethods.CommandHandler(AMCCommandId.OPEN_PROJECT_AUTO);
        }

        private CompositeCommand _openWindowsLiveMovieMakerProjectCommand;

        public ICommand IOpenWindowsLiveMovieMakerProjectCommand
        {
            get
            {
                if (_openWindowsLiveMovieMakerProjectCommand == null)
                {
                    _openWindowsLiveMovieMakerProjectCommand = new CompositeCommand();
                    _openWindowsLiveMovieMakerProjectCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        OpenWindowsLiveMovieMakerProject();
                    }));
                }

                return _openWindowsLiveMovieMakerProjectCommand;
            }
        }

        /// <summary>
        /// Logs the level-2 and level-1 editing events before sending OPEN_WLMM_PROJECT, the same
        /// two-level pattern the editing paths use.
        /// </summary>
        private void OpenWindowsLiveMovieMakerProject()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Open Windows Live Movie Maker Project", "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
            AMCMethods.CommandHandler(AMCCommandId.OPEN_WLMM_PROJECT);
        }

        private CompositeCommand _saveProjectCommand;

        /// <summary>
        /// Unlike the write-to-disc commands, this one has a can-execute predicate. It returns
        /// _canSaveProject, which UpdateMenuStatus sets from the Express_Save result.
        /// </summary>
        public ICommand ISaveProjectCommand
        {
            get
            {
                if (_saveProjectCommand == null)
                {
                    _saveProjectCommand = new CompositeCommand();
                    _saveProjectCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        SaveProject();
                    }, (param) =>
                    {
                        return CanSaveProject();
                    }));
                }

                return _saveProjectCommand;
            }
        }

        /// <summary>
        /// Starts false, so Save stays disabled until UpdateMenuStatus reports Express_Save as
        /// enabled for the current state.
        /// </summary>
        private bool _canSaveProject = false;

        private void SaveProject()
        {
            AMCMethods.CommandHandler(AMCCommandId.SAVE_PROJECT);
        }

        private bool CanSaveProject()
        {
            return _canSaveProject;
        }

        private CompositeCommand _saveAsProjectCommand;

        public ICommand ISaveAsProjectCommand
        {
            get
            {
                if (_saveAsProjectCommand == null)
                {
                    _saveAsProjectCommand = new CompositeCommand();
                    _saveAsProjectCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        SaveAsProject();
                    }, (param) =>
                    {
                        return CanSaveAsProject();
                    }));
                }

                return _saveAsProjectCommand;
            }
        }

        /// <summary>
        /// Starts true, so Save As can run before the first UpdateMenuStatus. Afterwards it follows
        /// the Express_SaveAs result.
        /// </summary>
        private bool _canSaveAsProject = true;

        private void SaveAsProject()
        {
            AMCMethods.CommandHandler(AMCCommandId.SAVE_PROJECT_AS);
        }

        private bool CanSaveAsProject()
        {
            return _canSaveAsProject;
        }

        private CompositeCommand _captureToHardDiskCommand;

        public ICommand ICaptureToHardDiskCommand
        {
            get
            {
                if (_captureToHardDiskCommand == null)
                {
                    _captureToHardDiskCommand = new CompositeCommand();
                    _captureToHardDiskCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        CaptureToHardDisk();
                    }, (param) =>
                    {
                        return CanCaptureToHardDisk();
                    }));
                }

                return _captureToHardDiskCommand;
            }
        }

        /// <summary>
        /// Starts true and is afterwards overwritten by the Express_CaptureToHardDisk result in
        /// UpdateMenuStatus.
        /// </summary>
        private bool _canCaptureToHardDisk = true;

        /// <summary>
        /// Logs an analytics event only when the page is in EditContinueMenu state. In every other
        /// state it just sends CAPTURE_TO_HARDDISK.
        /// </summary>
        private void CaptureToHardDisk()
        {
            if(_startPageType == StartPageType.EditContinueMenu)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 3", "Click capture in editing", "General", "Editing screen");
            }
            AMCMethods.CommandHandler(AMCCommandId.CAPTURE_TO_HARDDISK);
        }

        private bool CanCaptureToHardDisk()
        {
            return _canCaptureToHardDisk;
        }

        private CompositeCommand _prepareExportCommand;

        public ICommand IPrepareExportCommand
        {
            get
            {
                if (_prepareExportCommand == null)
                {
                    _prepareExportCommand = new CompositeCommand();
                    _prepareExportCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        PrepareExport();
                    }, (param) =>
                    {
                        return CanPrepareExport();
                    }));
                }

                return _prepareExportCommand;
            }
        }

        /// <summary>
        /// Starts false; only an Express_Export result in UpdateMenuStatus can enable the Export
        /// entry.
        /// </summary>
        private bool _canPrepareExport = false;

        private void PrepareExport()
        {
            AMCMethods.CommandHandler(AMCCommandId.OPEN_EXPORT_TAB);
        }

        private bool CanPrepareExport()
        {
            return _canPrepareExport;
        }

        private CompositeCommand _writeToDvdCommand;

        /// <summary>
        /// Registered without a can-execute predicate. The DVD-Video, mini DVD, Super VCD, VCD and
        /// the four AVCHD target commands likewise have no predicate, and each only differs in the
        /// ProjectType and AVCHDMedium_Mode it passes to StartProject.
        /// </summary>
        public ICommand IWriteToDVDCommand
        {
            get
            {
                if (_writeToDvdCommand == null)
                {
                    _writeToDvdCommand = new CompositeCommand();
                    _writeToDvdCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.DvdVideo, AVCHDMedium_Mode.ProjectType_None);
                    }));
                }

                return _writeToDvdCommand;
            }
        }

        private CompositeCommand _writeToEditableDVDCommand;

        public ICommand IWriteToEditableDVDCommand
        {
            get
            {
                if (_writeToEditableDVDCommand == null)
                {
                    _writeToEditableDVDCommand = new CompositeCommand();
                    _writeToEditableDVDCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        // The parameter is converted to a char, and that char's numeric code is
                        // passed as the IntPtr. For example, a drive letter 'E' becomes 69. The
                        // multi-device child items supply device.DriveLetter as this parameter.
                        WriteToEditableDVD((IntPtr)Convert.ToChar(param));
                    }, (param) =>
                    {
                        return CanWriteToEditableDVD();
                    }));
                }

                return _writeToEditableDVDCommand;
            }
        }

        private void WriteToEditableDVD(IntPtr driveLetter)
        {
            AMCMethods.CommandHandler(AMCCommandId.START_NEW_PROJECT_EDITABLE_DVD, driveLetter);
        }

        /// <summary>
        /// Starts false, so editable DVD stays disabled until an Express_EditableDVD result enables
        /// it.
        /// </summary>
        private bool _canWriteToEditableDVD = false;

        private bool CanWriteToEditableDVD()
        {
            return _canWriteToEditableDVD;
        }

        private CompositeCommand _writeToMiniDVDCommand;

        public ICommand IWriteToMiniDVDCommand
        {
            get
            {
                if (_writeToMiniDVDCommand == null)
                {
                    _writeToMiniDVDCommand = new CompositeCommand();
                    _writeToMiniDVDCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.MiniDvd, AVCHDMedium_Mode.ProjectType_None);
                    }));
                }

                return _writeToMiniDVDCommand;
            }
        }

        private CompositeCommand _writeToBlueRayDiscCommand;

        public ICommand IWriteToBlueRayDiscCommand
        {
            get
            {
                if (_writeToBlueRayDiscCommand == null)
                {
                    _writeToBlueRayDiscCommand = new CompositeCommand();
                    _writeToBlueRayDiscCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.BluRayDisc, AVCHDMedium_Mode.ProjectType_None);
                    }, (param) =>
                    {
                        return CanWrtiteToBlueRayDisc();
                    }));
                }

                return _writeToBlueRayDiscCommand;
            }
        }

        /// <summary>
        /// Starts false. It is the only write-to-disc flag read by a can-execute predicate, and it
        /// is updated from the Express_Burn2BD result.
        /// </summary>
        private bool _canWriteToBlueRayDisc = false;

        private bool CanWrtiteToBlueRayDisc()
        {
            return _canWriteToBlueRayDisc;
        }

        private CompositeCommand _writeToSuperVcdCommand;

        public ICommand IWriteToSuperVCDCommand
        {
            get
            {
                if (_writeToSuperVcdCommand == null)
                {
                    _writeToSuperVcdCommand = new CompositeCommand();
                    _writeToSuperVcdCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.SuperVcd, AVCHDMedium_Mode.ProjectType_None);
                    }));
                }

                return _writeToSuperVcdCommand;
            }
        }

        private CompositeCommand _writeToVcdCommand;

        public ICommand IWriteToVCDCommand
        {
            get
            {
                if (_writeToVcdCommand == null)
                {
                    _writeToVcdCommand = new CompositeCommand();
                    _writeToVcdCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.Vcd, AVCHDMedium_Mode.ProjectType_None);
                    }));
                }

                return _writeToVcdCommand;
            }
        }

        private CompositeCommand _writeToHardDriveFolderCommand;

        public ICommand IWriteToHardDriveFolderCommand
        {
            get
            {
                if (_writeToHardDriveFolderCommand == null)
                {
                    _writeToHardDriveFolderCommand = new CompositeCommand();
                    _writeToHardDriveFolderCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        // The four AVCHD targets all use ProjectType.DVDX and differ only in the
                        // AVCHDMedium_Mode, which StartProject then maps to a level-3 analytics
                        // label.
                        StartProject(ProjectType.DVDX, AVCHDMedium_Mode.ProjectType_Harddisk);
                    }));
                }

                return _writeToHardDriveFolderCommand;
            }
        }

        private CompositeCommand _writeToMemoryStickCommand;

        public ICommand IWriteToMemoryStickCommand
        {
            get
            {
                if (_writeToMemoryStickCommand == null)
                {
                    _writeToMemoryStickCommand = new CompositeCommand();
                    _writeToMemoryStickCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.DVDX, AVCHDMedium_Mode.ProjectType_MemStick);
                    }));
                }

                return _writeToMemoryStickCommand;
            }
        }

        private CompositeCommand _writeToSDCardCommand;

        public ICommand IWriteToSDCardCommand
        {
            get
            {
                if (_writeToSDCardCommand == null)
                {
                    _writeToSDCardCommand = new CompositeCommand();
                    _writeToSDCardCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.DVDX, AVCHDMedium_Mode.ProjectType_SDCard);
                    }));
                }

                return _writeToSDCardCommand;
            }
        }

        private CompositeCommand _writeToDiscCommand;

        public ICommand IWriteToDiscCommand
        {
            get
            {
                if (_writeToDiscCommand == null)
                {
                    _writeToDiscCommand = new CompositeCommand();
                    _writeToDiscCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        StartProject(ProjectType.DVDX, AVCHDMedium_Mode.ProjectType_Disc);
                    }));
                }

                return _writeToDiscCommand;
            }
        }

        /// <summary>
        /// First logs a "where it came from" event chosen by page state. BurnContinueMenu and
        /// RecordToDiscContinueMenu states log nothing at this step. It then logs a "what was
        /// chosen" event chosen by project type; MiniDvd, SuperVcd and Vcd log nothing there.
        /// Finally it sends the start command.
        /// </summary>
        private void StartProject(ProjectType projectType, AVCHDMedium_Mode avchdMode)
        {
            if (this._startPageType == StartPageType.CaptureToHardDiscContinueMenu)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Capture from Camera/TV > next > authoring", "Authoring", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");
            }
            else if (this._startPageType == StartPageType.EditContinueMenu)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Editing screen > next > authoring", "Authoring", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");
            }
            else if (this._startPageType == StartPageType.NormalMenu)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Start screen (not use dropzone) > authoring", "Authoring", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Authoring", "General", "Home screen");
            }

            // For DVDX the medium picks a level-3 label. For example, ProjectType_SDCard logs
            // "Burn AVCHD - SD Card", and then the shared level-2 and level-1 AVCHD events follow.
            // A medium outside the four cases skips the level-3 event but still logs the other
            // two.
            if (projectType == ProjectType.DVDX)
            {
                switch (avchdMode)
                {
                    case AVCHDMedium_Mode.ProjectType_Disc:
                        GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - DVD", "Burn AVCHD", "Home screen");
                        break;

                    case AVCHDMedium_Mode.ProjectType_Harddisk:
                        GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Hard Drive folder", "Burn AVCHD", "Home screen");
                        break;

                    case AVCHDMedium_Mode.ProjectType_MemStick:
                        GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - Memory Stick", "Burn AVCHD", "Home screen");
                        break;

                    case AVCHDMedium_Mode.ProjectType_SDCard:
                        GAnalyticsHelper.Instance.TrackEvent("Level 3", "Burn AVCHD - SD Card", "Burn AVCHD", "Home screen");
                        break;
                }

                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn AVCHD", "Burn Video Disc", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
            }
            else if(projectType == ProjectType.BluRayDisc)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn Blu-ray", "Burn Video Disc", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
            }
            else if(projectType == ProjectType.DvdVideo)
            {
                GAnalyticsHelper.Instance.TrackEvent("Level 2", "Burn DVD-Video", "Burn Video Disc", "Home screen");
                GAnalyticsHelper.Instance.TrackEvent("Level 1", "Burn Video Disc", "General", "Home screen");
            }

            // Both enum values are widened through int to IntPtr, so the handler receives their
            // numeric values as its two arguments.
            AMCMethods.CommandHandler(AMCCommandId.START_NEW_PROJECT_WITH_TYPE, (IntPtr)(int)projectType, (IntPtr)(int)avchdMode);
        }

        private CompositeCommand _recordDirectlyToDiscCommand;

        public ICommand IRecordDirectlyToDiscCommand
        {
            get
            {
                if (_recordDirectlyToDiscCommand == null)
                {
                    _recordDirectlyToDiscCommand = new CompositeCommand();
                    _recordDirectlyToDiscCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        // Same char-to-IntPtr conversion as the editable DVD command. Per-device
                        // child items pass device.DriveLetter as the parameter.
                        RecordDirectlyToDisc((IntPtr)Convert.ToChar(param));
                    }, (param) =>
                    {
                        // The predicate returns true, so this command stays executable whatever
                        // UpdateMenuStatus reports. UpdateMenuStatus still sets IsEnabled on the
                        // Express_RecordDirectlyToDisc items through SetMenuStatus.
                        return true;
                    }));
                }

                return _recordDirectlyToDiscCommand;
            }
        }

        private void RecordDirectlyToDisc(IntPtr driveLetter)
        {
            AMCMethods.CommandHandler(AMCCommandId.RECORD_DIRECTLY_TO_DISC, driveLetter);
        }

        private bool _canRecordDirectlyToDisc = false;

        private bool CanRecordDirectlyToDisc()
        {
            return _canRecordDirectlyToDisc;
        }

        private CompositeCommand _importFromAVCHDCameraCommand;

        public ICommand IImportFromAVCHDCameraCommand
        {
            get
            {
                if (_importFromAVCHDCameraCommand == null)
                {
                    _importFromAVCHDCameraCommand = new CompositeCommand();
                    _importFromAVCHDCameraCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        ImportFromAVCHDCamera();
                    }));
                }

                return _importFromAVCHDCameraCommand;
            }
        }

        /// <summary>
        /// Logs the two import events, selects the camera source with SetAVCHDType and then
        /// switches to the edit view.
        /// </summary>
        private void ImportFromAVCHDCamera()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import AVCHD from capture/Import", "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
            // The source is selected before the view switch, so it is already set when the edit
            // view opens.
            EditingViewSolution.Manager.SetAVCHDType(3, 0);

            // If the switch reports failure, the selection is reset with -1 so it does not stay
            // set for a later switch. The disc, hard drive and file imports use the same reset.
            if (!AMCMethods.CommandHandler(AMCCommandId.SWITCH_TO_EDIT_VIEW))
            {
                EditingViewSolution.Manager.SetAVCHDType(-1, 0);
            }
        }

        private CompositeCommand _importFromAVCHDDiscCommand;

        public ICommand IImportFromAVCHDDiscCommand
        {
            get
            {
                if (_importFromAVCHDDiscCommand == null)
                {
                    _importFromAVCHDDiscCommand = new CompositeCommand();
                    _importFromAVCHDDiscCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        // The parameter is converted to an int index. Per-device child items pass
                        // the device's position in the reader list, so the first reader gives 0
                        // and the second gives 1.
                        ImportFromAVCHDDisc(Convert.ToInt32(param));
                    }));
                }

                return _importFromAVCHDDiscCommand;
            }
        }

        /// <summary>
        /// Passes the disc index as the second argument of SetAVCHDType. The camera, hard drive and
        /// file paths pass 0 there.
        /// </summary>
        private void ImportFromAVCHDDisc(int diskId)
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import AVCHD from capture/Import", "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
            EditingViewSolution.Manager.SetAVCHDType(1, diskId);

            if (!AMCMethods.CommandHandler(AMCCommandId.SWITCH_TO_EDIT_VIEW))
            {
                EditingViewSolution.Manager.SetAVCHDType(-1, 0);
            }
        }

        private CompositeCommand _importFromAVCHDHardDriveCommand;

        public ICommand IImportFromAVCHDHardDriveCommand
        {
            get
            {
                if (_importFromAVCHDHardDriveCommand == null)
                {
                    _importFromAVCHDHardDriveCommand = new CompositeCommand();
                    _importFromAVCHDHardDriveCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        ImportFromAVCHDHardDrive();
                    }));
                }

                return _importFromAVCHDHardDriveCommand;
            }
        }

        private void ImportFromAVCHDHardDrive()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import AVCHD from capture/Import", "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
            EditingViewSolution.Manager.SetAVCHDType(2, 0);

            if (!AMCMethods.CommandHandler(AMCCommandId.SWITCH_TO_EDIT_VIEW))
            {
                EditingViewSolution.Manager.SetAVCHDType(-1, 0);
            }
        }

        private CompositeCommand _importFileCommand;

        public ICommand IImportFileCommand
        {
            get
            {
                if (_importFileCommand == null)
                {
                    _importFileCommand = new CompositeCommand();
                    _importFileCommand.RegisterCommand(GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        ImportFile();
                    }));
                }

                return _importFileCommand;
            }
        }

        /// <summary>
        /// Shares the set, switch and reset-on-failure steps of the AVCHD imports but uses its own
        /// source value, and it logs the "Import File" label instead of the AVCHD one.
        /// </summary>
        private void ImportFile()
        {
            GAnalyticsHelper.Instance.TrackEvent("Level 2", "Import File from capture/Import", "Editing", "Home screen");
            GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Home screen");
            EditingViewSolution.Manager.SetAVCHDType(4, 0);

            if (!AMCMethods.CommandHandler(AMCCommandId.SWITCH_TO_EDIT_VIEW))
            {
                EditingViewSolution.Manager.SetAVCHDType(-1, 0);
            }
        }

        private CompositeCommand _burnAgainCommand;

        public ICommand IBurnAgainCommand
        {
            get
            {
                if (_burnAgainCommand == null)
                {
                    _burnAgainCommand = new CompositeCommand();
                    _burnAgainCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        BurnAgain();
                    }, (param) =>
                    {
                        return CanBurnAgain();
                    }));
                }
                return _burnAgainCommand;
            }
        }

        /// <summary>
        /// Starts true and then follows the Express_BurnAgain result from UpdateMenuStatus.
        /// </summary>
        private bool _canBurnAgain = true;

        private void BurnAgain()
        {
            AMCMethods.CommandHandler(AMCCommandId.BURN_AGAIN);
        }

        private bool CanBurnAgain()
        {
            return _canBurnAgain;
        }

        private CompositeCommand _modifyAuthoringProjectCommand;

        public ICommand IModifyAuthoringProjectCommand
        {
            get
            {
                if (_modifyAuthoringProjectCommand == null)
                {
                    _modifyAuthoringProjectCommand = new CompositeCommand();
                    _modifyAuthoringProjectCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        ModifyAuthoringProject();
                    }, (param) =>
                    {
                        return CanModifyAuthoringProject();
                    }));
                }
                return _modifyAuthoringProjectCommand;
            }
        }

        /// <summary>
        /// Starts true and then follows the Express_ModifyAuthoringProject result. That entry only
        /// exists when CAN_MODIFY_AUTHORING_PROJECT succeeded in CreateBurnContinueMenu.
        /// </summary>
        private bool _canModifyAuthoringProject = true;

        private void ModifyAuthoringProject()
        {
            AMCMethods.CommandHandler(AMCCommandId.MODIFY_AUTHORING_PROJECT);
        }

        private bool CanModifyAuthoringProject()
        {
            return _canModifyAuthoringProject;
        }

        private CompositeCommand _editCurrentDiscCommand;

        public ICommand IEditCurrentDiscCommand
        {
            get
            {
                if (_editCurrentDiscCommand == null)
                {
                    _editCurrentDiscCommand = new CompositeCommand();
                    _editCurrentDiscCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        EditCurrentDisc();
                    }));
                }
                return _editCurrentDiscCommand;
            }
        }

        /// <summary>
        /// Only reachable from the record-to-disc continue menu. It has no analytics and no
        /// can-execute predicate.
        /// </summary>
        private void EditCurrentDisc()
        {
            AMCMethods.CommandHandler(AMCCommandId.EDIT_CURRENT_DISC);
        }

        private CompositeCommand _captureToDiscAgainCommand;

        public ICommand ICaptureToDiscAgainCommand
        {
            get
            {
                if (_captureToDiscAgainCommand == null)
                {
                    _captureToDiscAgainCommand = new CompositeCommand();
                    _captureToDiscAgainCommand.RegisterCommand(this.GetHashCode(), new DelegateCommand<object>((param) =>
                    {
                        CaptureToDiscAgain();
                    }));
                }
                return _captureToDiscAgainCommand;
            }
        }

        private void CaptureToDiscAgain()
        {
            AMCMethods.CommandHandler(AMCCommandId.CAPTURE_TO_DISC_AGAIN);
        }


        #endregion Commands

        #region Methods
        /// <summary>
        /// Passes null to the base constructor. It builds the fixed menus first, then creates the
        /// drop handler, decides the drop label and queries installed content. Continue and
        /// start-new menus are not built until SetMenuState or UpdateDeviceRelativeMenus runs.
        /// </summary>
        public PageStartViewModel()
            : base(null)
        {
            // Building the fixed menus reads command properties, so the commands they use are
            // created here on first access.
            CreateNormalMenu();

            DropZoneDragDrop = new DropZoneDragDrop();
            DetermineDropLabel();

            // Runs one synchronous command query; its result is fixed for the lifetime of this
            // instance.
            CheckContentIntalled();
        }

        /// <summary>
        /// Rebuilds every menu set and then re-applies enable states, because each rebuild creates
        /// new items that start with default states. ContinueMenu and StartNewMenu are only
        /// reassigned by SetMenuState.
        /// </summary>
        public void UpdateDeviceRelativeMenus()
        {
            CreateNormalMenu();
            CreateBurnContinueMenu();
            CreateCaptureToHardDiskContinueMenu();
            CreateEditContinueMenu();
            CreateRecordToDiscContinueMenu();

            // This must come after the rebuilds, since SetMenuStatus edits the items that exist at
            // the moment it runs.
            UpdateMenuStatus();
        }

        /// <summary>
        /// The three fixed menus. Each Create method replaces these with new collections rather
        /// than clearing the old ones.
        /// </summary>
        private ObservableCollection<MenuItemSource> _captureImportMenu = null;
        private ObservableCollection<MenuItemSource> _editMenu = null;
        private ObservableCollection<MenuItemSource> _createExportMenu = null;

        /// <summary>
        /// One continue and start-new pair per page state. SetMenuState copies the pair for the
        /// chosen state into ContinueMenu and StartNewMenu.
        /// </summary>
        private ObservableCollection<MenuItemSource> _captureToHardDiskContinueMenu = null;
        private ObservableCollection<MenuItemSource> _captureToHardDiskStartNewMenu = null;

        private ObservableCollection<MenuItemSource> _editContinueMenu = null;
        private ObservableCollection<MenuItemSource> _editStartNewMenu = null;

        private ObservableCollection<MenuItemSource> _burnContinueMenu = null;
        private ObservableCollection<MenuItemSource> _burnStartNewMenu = null;

        private ObservableCollection<MenuItemSource> _recordToDiscContinueMenu = null;
        private ObservableCollection<MenuItemSource> _recordToDiscStartNewMenu = null;


        /// <summary>
        /// Rebuilds only the menus for the given state, publishes them and then refreshes enable
        /// states. Callers should use this to change state instead of touching the menus directly.
        /// </summary>
        internal void SetMenuState(StartPageType type)
        {
            // The state is stored first because UpdateMenuStatus passes it to the status query,
            // and the command handlers read it for analytics labels.
            _startPageType = type;
            switch (type)
            {
                case StartPageType.CaptureToHardDiscContinueMenu:
                    CreateCaptureToHardDiskContinueMenu();
                    ContinueMenu = _captureToHardDiskContinueMenu;
                    StartNewMenu = _captureToHardDiskStartNewMenu;
                    break;

                case StartPageType.EditContinueMenu:
                    CreateEditContinueMenu();
                    ContinueMenu = _editContinueMenu;
                    StartNewMenu = _editStartNewMenu;
                    break;

                case StartPageType.BurnContinueMenu:
                    CreateBurnContinueMenu();
                    ContinueMenu = _burnContinueMenu;
                    StartNewMenu = _burnStartNewMenu;
                    break;

                case StartPageType.RecordToDiscContinueMenu:
                    CreateRecordToDiscContinueMenu();
                    ContinueMenu = _recordToDiscContinueMenu;
                    StartNewMenu = _recordToDiscStartNewMenu;
                    break;

                // Normal state, and any value not listed, rebuilds only the three fixed menus and
                // leaves ContinueMenu and StartNewMenu unchanged.
                case StartPageType.NormalMenu:
                default:
                    CreateNormalMenu();
                    break;
            }
            // Runs for every state, so the freshly built items receive their enable states at
            // once.
            UpdateMenuStatus();
        }

        /// <summary>
        /// Starts as NormalMenu, which is also the state the constructor's menus match.
        /// </summary>
        private StartPageType _startPageType = StartPageType.NormalMenu;

        /// <summary>
        /// Asks ExpressFunc for per-item results for the current state. For each result it first
        /// updates the matching can-execute flag, then marks the matching menu items. IDs without a
        /// flag still reach SetMenuStatus.
        /// </summary>
        public void UpdateMenuStatus()
        {
            // The state enum is passed as its int value.
            var results = AMCMethods.ExpressFunc.UpdateExpressButtonStatus((int)_startPageType);
            foreach(var item in results)
            {
                switch (item.ID)
                {
                    case MenuItemID.Express_RecordDirectlyToDisc:
                        _canRecordDirectlyToDisc = item.Enable;
                        break;

                    case MenuItemID.Express_CaptureToHardDisk:
                        _canCaptureToHardDisk = item.Enable;
                        break;

                    case MenuItemID.Express_Export:
                        _canPrepareExport = item.Enable;
                        break;

                    case MenuItemID.Express_Save:
                        _canSaveProject = item.Enable;
                        break;

                    case MenuItemID.Express_SaveAs:
                        _canSaveAsProject = item.Enable;
                        break;

                    case MenuItemID.Express_ModifyAuthoringProject:
                        _canModifyAuthoringProject = item.Enable;
                        break;

                    case MenuItemID.Express_BurnAgain:
                        _canBurnAgain = item.Enable;
                        break;

                    case MenuItemID.Express_Burn2BD:
                        _canWriteToBlueRayDisc = item.Enable;
                        break;

                    case MenuItemID.Express_EditableDVD:
                        _canWriteToEditableDVD = item.Enable;
                        break;
                }

                // This runs after the flag update, so the RaiseCanExecuteChanged inside
                // SetMenuStatus re-evaluates predicates that already see the new value.
                SetMenuStatus(item.ID, item.Show, item.Enable);
            }
        }

        /// <summary>
        /// Applies one result to all five menus. ContinueMenu and StartNewMenu may still be null
        /// before the first SetMenuState, which the list overload tolerates.
        /// </summary>
        public void SetMenuStatus(MenuItemID id, bool show, bool enable)
        {
            SetMenuStatus(_captureImportMenu, id, show, enable);
            SetMenuStatus(_editMenu, id, show, enable);
            SetMenuStatus(_createExportMenu, id, show, enable);
            SetMenuStatus(this.ContinueMenu, id, show, enable);
            SetMenuStatus(this.StartNewMenu, id, show, enable);
        }

        /// <summary>
        /// Matches by ID at the top level of the list only; nested Items are not searched. So an ID
        /// that lives only inside a submenu, such as the Blu-ray entry under "create a disc", is
        /// not reached here.
        /// </summary>
        public void SetMenuStatus(ICollection<MenuItemSource> list, MenuItemID id, bool show, bool enable)
        {
            // A null or empty list is skipped, so callers need not check.
            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    // Several items can share an ID, for example Save in two menus. Each one that
                    // matches is updated.
                    if (id == item.ID)
                    {
                        // The item is enabled or disabled, and its command's can-execute is
                        // re-queried only when the command is a CompositeCommand.
                        item.IsEnabled = enable;

                        // NOTE: we need re-check can execute status in TreeView.Items sorce, so trig RaiseCanExecuteChanged here!
                        var command = item.Command as CompositeCommand;
                        if (command != null)
                                command.RaiseCanExecuteChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Added only when the DocTypePermission check passes. The entry is added at once with no
        /// command, and the recorder list is read later on the dispatcher.
        /// </summary>
        private void AppendEditableDvdSubMenu(ICollection<MenuItemSource> root)
        {
            if (DocTypePermission.IsDVDVREnabled())
            {
                // Because the entry is added before the device lookup, it already counts toward
                // the DVD submenu check in AppendWriteToDVDSubMenu.
                var editableDVDMenu = new MenuItemSource(Strings.StartPageEditableDVD, null, MenuItemID.Express_EditableDVD, false);
                root.Add(editableDVDMenu);

                // load recorder device name asynchronous
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // get infomation about all recorders
                    var deviceInfos = AMCMethods.ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.Recorder, "DISC");
                    // With one recorder, the entry itself gets the command. With two or more, it
                    // gets one child per recorder. With none, it keeps no command and no children.
                    if (deviceInfos.Count == 1)
                    {
                        // single device 
                        editableDVDMenu.Command = this.IWriteToEditableDVDCommand;
                    }
                    else if (deviceInfos.Count > 1)
                    {
                        // multiple device
                        foreach (var device in deviceInfos)
                        {
                            // Each child carries the recorder's drive letter as its parameter,
                            // which the command converts to a char code.
                            editableDVDMenu.Items.Add(new MenuItemSource(device.DeviceName, IWriteToEditableDVDCommand, device.DriveLetter, MenuItemID.Express_EditableDVD));
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Added unconditionally, with no command at first. The recorder lookup is queued on the
        /// dispatcher so that building the menu does not wait on it.
        /// </summary>
        private void AppendRecordDirectlyToDiscSubMenu(ICollection<MenuItemSource> root)
        {
            var recordDirectlyToDiscMenu = new MenuItemSource(Strings.StartPageRecordDirectlyToDisc, null, MenuItemID.Express_RecordDirectlyToDisc, false);
            root.Add(recordDirectlyToDiscMenu);

            // load recorder device name asynchronous
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // get infomation about all recorders
                var deviceInfos = AMCMethods.ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.Recorder, "DISC");
                // Here zero recorders also bind the command to the entry itself. For example, a
                // count of 0 or 1 both take this branch, and only 2 or more create per-device
                // children.
                if (deviceInfos.Count <= 1)
                {
                    // single device 
                    recordDirectlyToDiscMenu.Command = this.IRecordDirectlyToDiscCommand;
                }
                else if (deviceInfos.Count > 1)
                {
                    // multiple device
                    foreach (var device in deviceInfos)
                    {
                        recordDirectlyToDiscMenu.Items.Add(new MenuItemSource(device.DeviceName, IRecordDirectlyToDiscCommand, device.DriveLetter, MenuItemID.Express_RecordDirectlyToDisc));
                    }
                }
            }));
        }

        /// <summary>
        /// The entry is created with the upgrade-icon flag and no command. The reader list is read
        /// later on the dispatcher; with no readers the entry keeps no command and no children.
        /// </summary>
        private void AppendImportFromAVCHDDiscSubMenu(ICollection<MenuItemSource> root, bool showUpgradIcon)
        {
            var importFromAVCHDDiscMenu = new MenuItemSource(Strings.StartPageDisc, null, showUpgradIcon);
            root.Add(importFromAVCHDDiscMenu);

            // load drive name asynchronous
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // get infomation about all readers
                var deviceInfos = AMCMethods.ExpressFunc.GetDeviceNameList(ExEllemexDeviceType.Reader, "DISC");
                if (deviceInfos.Count == 1)
                {
                    // single device 
                    importFromAVCHDDiscMenu.Command = this.IImportFromAVCHDDiscCommand;
                }
                else if (deviceInfos.Count > 1)
                {
                    // multiple device
                    foreach (var device in deviceInfos)
                    {
                        // The child parameter is the reader's position in deviceInfos, found with
                        // IndexOf, rather than a drive letter. The disc command reads it back as
                        // an int.
                        importFromAVCHDDiscMenu.Items.Add(new MenuItemSource(device.DeviceName, IImportFromAVCHDDiscCommand, deviceInfos.IndexOf(device), showUpgradIcon));
                    }
                }
            }));
        }

        /// <summary>
        /// Added only when AVCHD is enabled. The four targets share one upgrade-icon flag read from
        /// the CPProduceAVCHD limitation, and the parent entry itself has no command.
        /// </summary>
        private void AppendWriteToAVCHDSubMenu(ICollection<MenuItemSource> root)
        {
            if (DocTypePermission.IsAVCHDEnabled())
            {
                // Read once and applied to all four children, so they always show the same icon
                // state.
                bool showUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.CPProduceAVCHD);
                var writeToAVCHDMenu = new MenuItemSource(Strings.StartPageAVCHD, null, false);
                writeToAVCHDMenu.Items.Add(new MenuItemSource(Strings.StartPageDVD, IWriteToDiscCommand, showUpgradeIcon));
                writeToAVCHDMenu.Items.Add(new MenuItemSource(Strings.StartPageHardDriveFolder, IWriteToHardDriveFolderCommand, showUpgradeIcon));
                writeToAVCHDMenu.Items.Add(new MenuItemSource(Strings.StartPageMemoryStick, IWriteToMemoryStickCommand, showUpgradeIcon));
                writeToAVCHDMenu.Items.Add(new MenuItemSource(Strings.StartPageSDCard, IWriteToSDCardCommand, showUpgradeIcon));

                root.Add(writeToAVCHDMenu);
            }
        }

        /// <summary>
        /// Builds the camera, disc and hard drive entries in that order. The disc entry is inserted
        /// in the middle and gets its readers later from the dispatcher.
        /// </summary>
        private void AppendImportFromAVCHDSubMenu(ICollection<MenuItemSource> root)
        {
            if (DocTypePermission.IsImportAVCHDEnabled())
            {
                var importFromAVCHDMenu = new MenuItemSource(Strings.StartPageImportFromAVCHD, null, false);
                importFromAVCHDMenu.Items.Add(new MenuItemSource(Strings.StartPageCamera, IImportFromAVCHDCameraCommand, false));
                // Runs between the two direct adds to keep the disc entry in the middle position
                // of the submenu.
                AppendImportFromAVCHDDiscSubMenu(importFromAVCHDMenu.Items, false);
                importFromAVCHDMenu.Items.Add(new MenuItemSource(Strings.StartPageHardDrive, IImportFromAVCHDHardDriveCommand, false));

                root.Add(importFromAVCHDMenu);
            }
        }

        /// <summary>
        /// DVD-Video and mini DVD read the same DVDMovieProduction limitation for their upgrade
        /// icon, but each is gated by its own DocTypePermission check.
        /// </summary>
        private void AppendWriteToDVDMenu(ICollection<MenuItemSource> root)
        {
            if (DocTypePermission.IsDVDVideoEnabled())
            {
                bool showUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.DVDMovieProduction);
                root.Add(new MenuItemSource(Strings.StartPageDVDVideo, this.IWriteToDVDCommand, showUpgradeIcon));
            }
        }

        private void AppendWriteToMiniDVDMenu(ICollection<MenuItemSource> root)
        {
            if (DocTypePermission.IsMiniDVDEnabled())
            {
                bool showUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.DVDMovieProduction);
                root.Add(new MenuItemSource(Strings.StartPageminiDVD, IWriteToMiniDVDCommand, showUpgradeIcon));
            }
        }

        /// <summary>
        /// Collects DVD-Video, editable DVD and mini DVD under one parent. The parent is attached
        /// only if at least one of them was added.
        /// </summary>
        private void AppendWriteToDVDSubMenu(ICollection<MenuItemSource> root)
        {
            var writeToDVDMenu = new MenuItemSource(Strings.StartPageDVD, null, false);
            AppendWriteToDVDMenu(writeToDVDMenu.Items);
            AppendEditableDvdSubMenu(writeToDVDMenu.Items);
            AppendWriteToMiniDVDMenu(writeToDVDMenu.Items);

            // With every DVD permission off, Items stays empty and no DVD entry appears.
            if (writeToDVDMenu.Items.Count > 0)
                root.Add(writeToDVDMenu);
        }

        /// <summary>
        /// This entry carries the Express_Burn2BD ID. Where it sits at top level, SetMenuStatus can
        /// reach it; when nested under "create a disc", only its command's predicate reflects the
        /// flag.
        /// </summary>
        private void AppendWriteToBluRayMenu(ICollection<MenuItemSource> root)
        {
            if (DocTypePermission.IsBluRayEnabled())
            {
                bool showUpgradeIcon = LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.BR_HD_MOVIE_PRODUCTION);
                root.Add(new MenuItemSource(Strings.StartPageBlurayDisc, IWriteToBlueRayDiscCommand, MenuItemID.Express_Burn2BD, showUpgradeIcon));
            }
        }

        /// <summary>
        /// Adds movie entries by mode: NormalMakeMovie adds slide show, express and advanced;
        /// EditMakeMovie adds one edit entry; NewMakeMovie adds one start-new entry. Nothing is
        /// added when the movie permission is off or the mode is unknown.
        /// </summary>
        private void AppendMakeMovieMenu(ICollection<MenuItemSource> root, MakeMovieType mode)
        {
            bool showMoviewMenu = DocTypePermission.IsMovieEnabled();

            switch (mode)
            {
                case MakeMovieType.NormalMakeMovie:
                    {
                        if (showMoviewMenu)
                        {
                            // Each of these items passes its own label string as the command
                            // parameter; IMakeExpressMovieCommand compares that string to choose
                            // its analytics label.
                            root.Add(new MenuItemSource(Strings.StartPageMakeSlideShow, IMakeExpressMovieCommand, Strings.StartPageMakeSlideShow, false));
                            root.Add(new MenuItemSource(Strings.StartPageMakeExpressMovie, IMakeExpressMovieCommand, Strings.StartPageMakeExpressMovie, false));
                            root.Add(new MenuItemSource(Strings.StartPageMakeAdvancedMovie, IMakeAdvancedMovieCommand, false));
                        }
                        break;
                    }
                case MakeMovieType.EditMakeMovie:
                    {
                        if (showMoviewMenu)
                        {
                            root.Add(new MenuItemSource(Strings.StartPageEditMovieOrSlideShow, IMakeMovieOrSlideShowCommand, false));
                        }
                        break;
                    }
                case MakeMovieType.NewMakeMovie:
                    {
                        if (showMoviewMenu)
                        {
                            root.Add(new MenuItemSource(Strings.StartPageStartNewEllemexVideoProject, IStartNewProjectCommand, false));
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Added only when the global MoreSources limitation value is exactly 1; any other value,
        /// such as 0 or 2, omits the capture entry.
        /// </summary>
        private void AppendCaptureToHardDiskMenu(ICollection<MenuItemSource> root)
        {
            bool canCapture = LicenseHelper.GetLimitationGlobalValue(LicenseLimitationId.MoreSources, false) == 1;
            if (canCapture)
                root.Add(new MenuItemSource(Strings.StartPageCaptureFromCameraOrTV, ICaptureToHardDiskCommand, MenuItemID.Express_CaptureToHardDisk, false));
        }

        /// <summary>
        /// Added only when the global EXPORT_RENDER_AS limitation value is exactly 1.
        /// </summary>
        private void AppendExportMenu(ICollection<MenuItemSource> root)
        {
            bool showExportFunc = LicenseHelper.GetLimitationGlobalValue(LicenseLimitationId.EXPORT_RENDER_AS, false) == 1;
            if (showExportFunc)
                root.Add(new MenuItemSource(Strings.StartPageExport, IPrepareExportCommand, MenuItemID.Express_Export, false));
        }

        /// <summary>
        /// Builds three new fixed menus: capture/import, edit and create/export. It then raises a
        /// change for each property name so bindings switch to the new collections.
        /// </summary>
        private void CreateNormalMenu()
        {
            _captureImportMenu = new ObservableCollection<MenuItemSource>();
            AppendImportFromAVCHDSubMenu(_captureImportMenu);
            _captureImportMenu.Add(new MenuItemSource(Strings.StartPageImportFile, IImportFileCommand, false));
            AppendCaptureToHardDiskMenu(_captureImportMenu);
            AppendRecordDirectlyToDiscSubMenu(_captureImportMenu);

            _editMenu = new ObservableCollection<MenuItemSource>();
            AppendMakeMovieMenu(_editMenu, MakeMovieType.NormalMakeMovie);
            _editMenu.Add(new MenuItemSource(Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false));
            _editMenu.Add(new MenuItemSource(Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false));

            _createExportMenu = new ObservableCollection<MenuItemSource>();
            AppendWriteToAVCHDSubMenu(_createExportMenu);
            AppendWriteToBluRayMenu(_createExportMenu);
            AppendWriteToDVDSubMenu(_createExportMenu);

            // Without these notifications, bindings would keep showing the old collections,
            // because the fields were replaced rather than cleared.
            OnPropertyChanged("CaptureImportMenu");
            OnPropertyChanged("EditMenu");
            OnPropertyChanged("CreateExportMenu");
        }

        /// <summary>
        /// The continue menu offers the movie entries, a "create a disc" parent holding the disc
        /// targets, and capture again. The start-new menu offers a new project, the two
        /// open-project entries and record directly to disc.
        /// </summary>
        private void CreateCaptureToHardDiskContinueMenu()
        {
            _captureToHardDiskContinueMenu = new ObservableCollection<MenuItemSource>();
            AppendMakeMovieMenu(_captureToHardDiskContinueMenu, MakeMovieType.NormalMakeMovie);

            var createDiscMenu = new MenuItemSource(Strings.StartPageCreateADisc, null, false);
            AppendWriteToAVCHDSubMenu(createDiscMenu.Items);
            AppendWriteToBluRayMenu(createDiscMenu.Items);
            AppendWriteToDVDSubMenu(createDiscMenu.Items);

            _captureToHardDiskContinueMenu.Add(createDiscMenu);
            AppendCaptureToHardDiskMenu(_captureToHardDiskContinueMenu);

            _captureToHardDiskStartNewMenu = new ObservableCollection<MenuItemSource>();
            AppendMakeMovieMenu(_captureToHardDiskStartNewMenu, MakeMovieType.NewMakeMovie);
            _captureToHardDiskStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false));
            _captureToHardDiskStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false));
            AppendRecordDirectlyToDiscSubMenu(_captureToHardDiskStartNewMenu);
        }

        /// <summary>
        /// The continue menu holds "create a disc", export, the edit entry, capture, Save and Save
        /// As. Save and Save As carry IDs, so UpdateMenuStatus can enable them at top level.
        /// </summary>
        private void CreateEditContinueMenu()
        {
            _editContinueMenu = new ObservableCollection<MenuItemSource>();
            var createDiscMenu = new MenuItemSource(Strings.StartPageCreateADisc, null, false);
            AppendWriteToAVCHDSubMenu(createDiscMenu.Items);
            AppendWriteToBluRayMenu(createDiscMenu.Items);
            AppendWriteToDVDSubMenu(createDiscMenu.Items);
            _editContinueMenu.Add(createDiscMenu);

            AppendExportMenu(_editContinueMenu);
            AppendMakeMovieMenu(_editContinueMenu, MakeMovieType.EditMakeMovie);
            AppendCaptureToHardDiskMenu(_editContinueMenu);

            _editContinueMenu.Add(new MenuItemSource(Strings.StartPageSave, ISaveProjectCommand, MenuItemID.Express_Save, false));
            _editContinueMenu.Add(new MenuItemSource(Strings.StartPageSaveAs, ISaveAsProjectCommand, MenuItemID.Express_SaveAs, false));


            _editStartNewMenu = new ObservableCollection<MenuItemSource>();
            AppendMakeMovieMenu(_editStartNewMenu, MakeMovieType.NewMakeMovie);
            _editStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false));
            _editStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false));
            AppendRecordDirectlyToDiscSubMenu(_editStartNewMenu);
        }

        /// <summary>
        /// Burn again is always present. The edit, Save and Save As entries are added only when the
        /// CAN_MODIFY_AUTHORING_PROJECT query returns true at build time.
        /// </summary>
        private void CreateBurnContinueMenu()
        {
            _burnContinueMenu = new ObservableCollection<MenuItemSource>();
            _burnContinueMenu.Add(new MenuItemSource(Strings.StartPageBurnAgain, IBurnAgainCommand, MenuItemID.Express_BurnAgain, false));
            // The query runs on every rebuild, so the presence of these entries can change between
            // calls to SetMenuState.
            if (AMCMethods.CommandHandler(AMCCommandId.CAN_MODIFY_AUTHORING_PROJECT))
            {
                _burnContinueMenu.Add(new MenuItemSource(Strings.StartPageEditCreatedProject, IModifyAuthoringProjectCommand, MenuItemID.Express_ModifyAuthoringProject, false));
                _burnContinueMenu.Add(new MenuItemSource(Strings.StartPageSave, ISaveProjectCommand, MenuItemID.Express_Save, false));
                _burnContinueMenu.Add(new MenuItemSource(Strings.StartPageSaveAs, ISaveAsProjectCommand, MenuItemID.Express_SaveAs, false));
            }

            _burnStartNewMenu = new ObservableCollection<MenuItemSource>();
            AppendMakeMovieMenu(_burnStartNewMenu, MakeMovieType.NewMakeMovie);
            _burnStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false));
            _burnStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false));
            AppendCaptureToHardDiskMenu(_burnStartNewMenu);
            AppendRecordDirectlyToDiscSubMenu(_burnStartNewMenu);
        }

        /// <summary>
        /// The continue menu has just two entries, neither with an ID, so UpdateMenuStatus never
        /// changes their enabled state.
        /// </summary>
        private void CreateRecordToDiscContinueMenu()
        {
            _recordToDiscContinueMenu = new ObservableCollection<MenuItemSource>();
            _recordToDiscContinueMenu.Add(new MenuItemSource(Strings.StartPageEditCurrentDisc, IEditCurrentDiscCommand, false));
            _recordToDiscContinueMenu.Add(new MenuItemSource(Strings.StartPageCaptureToDiscAgain, ICaptureToDiscAgainCommand, false));

            _recordToDiscStartNewMenu = new ObservableCollection<MenuItemSource>();
            AppendMakeMovieMenu(_recordToDiscStartNewMenu, MakeMovieType.NewMakeMovie);
            _recordToDiscStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenEllemexVideoProject, IOpenEllemexVideoProjectCommand, false));
            _recordToDiscStartNewMenu.Add(new MenuItemSource(Strings.StartPageOpenWindowsLiveMovieMakerProject, IOpenWindowsLiveMovieMakerProjectCommand, false));
            AppendCaptureToHardDiskMenu(_recordToDiscStartNewMenu);
            AppendRecordDirectlyToDiscSubMenu(_recordToDiscStartNewMenu);
        }

        /// <summary>
        /// Resets the drop zone handler each time the page becomes active. The cast requires
        /// DropZoneDragDrop to hold a DropZoneDragDrop instance.
        /// </summary>
        public void PageActived()
        {
            (DropZoneDragDrop as DropZoneDragDrop).Reset();
        }

        /// <summary>
        /// Sets the flag from the UI culture's two-letter language name, compared in lower case.
        /// For example, "en-GB" gives "en" and true, while "de-DE" gives false. A null culture
        /// leaves it false.
        /// </summary>
        private void DetermineDropLabel()
        {
            UseDropLabelImage = false;
            CultureInfo cult = App.Current.UICulture;
            if (cult != null && cult.TwoLetterISOLanguageName.ToLower() == "en")
            {
                UseDropLabelImage = true;
            }
        }

        /// <summary>
        /// Stores the boolean result of the QUERY_CONTENT_INSTALLED command.
        /// </summary>
        private void CheckContentIntalled()
        {
            IsContentInstalled = AMCMethods.CommandHandler(AMCCommandId.QUERY_CONTENT_INSTALLED);
        }

        /// <summary>
        /// Backing field for DropZoneDragDrop; the constructor assigns it through the property, so
        /// a change notification is raised.
        /// </summary>
        private IDragDropHandler _dropZoneDragDropHandler;

        #endregion Methods
    }
}
