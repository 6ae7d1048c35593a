// Stand-in for the native engine ("AMC"). It keeps the current page and the open project, answers
// from that state, switches pages by posting WM_SWITCHPAGE to the main window and writes projects
// as small .nvc files. It has no renderer, capture device or burner, and its own dialogs are not
// rebuilt: a plain message names them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Win32;
using SelleVan.Common.Local;
using SelleVan.Editing;

namespace SelleVan.Common
{
    public enum AMCCommandId
    {
        AMCLoadOver,
        AMCLoadFile,
        AMCCmdLineFile,
        AMCCmdLineLoadMenu,
        AMCCheckNeedCancelExit,
        AMCCheckSavingState,
        SaveProject,
        SAVE_PROJECT = SaveProject,
        AMC_SAVE_PROJECT_COMMAND = SaveProject,
        SaveProjectAs,
        SaveAsProject = SaveProjectAs,
        SAVE_PROJECT_AS = SaveProjectAs,
        AMC_SAVEAS_PROJECT_COMMAND = SaveProjectAs,
        SaveFile,
        SaveAsFile,
        SaveChapter,
        SaveAsChapter,
        Undo,
        AMC_UNDO_COMMAND = Undo,
        Redo,
        AMC_REDO_COMMAND = Redo,
        ActivePage,
        SwitchToPage = ActivePage,
        NotifySwitchPage = ActivePage,
        NotifyPageActiveCommand = ActivePage,
        DeactivePage,
        ExitPage = DeactivePage,
        NotifyLeavePage = DeactivePage,
        NotifyPageInActiveCommand = DeactivePage,
        SwitchErrLogHwnd,
        ChangeMainTimelineLocation,
        DragDrawEnable,
        AddPageData,
        ProjectSetThumbnail,
        NotifyMediumSelection,
        SwitchDiscFormat,
        NotifyDiscFormatChanged,
        EjectDisc,
        Export,
        AbortExport,
        StartStopBurn,
        BurnDiscImage,
        Backtohome,
        Home2EditingCommand,
        AutoSaveProject,
        CheckWriteAccessToAutoSaveFolder,
        SAVE_CONFIG,
        QUERY_CONTENT_INSTALLED,
        SWITCH_TO_EDIT_VIEW,
        START_NEW_PROJECT,
        START_NEW_PROJECT_WITH_TYPE,
        START_NEW_PROJECT_EDITABLE_DVD,
        START_LOAD_PROJECT,
        OPEN_PROJECT_AUTO,
        OPEN_WLMM_PROJECT,
        OPEN_EXPORT_TAB,
        CAPTURE_TO_HARDDISK,
        RECORD_DIRECTLY_TO_DISC,
        CAPTURE_TO_DISC_AGAIN,
        BURN_AGAIN,
        MODIFY_AUTHORING_PROJECT,
        CAN_MODIFY_AUTHORING_PROJECT,
        EDIT_CURRENT_DISC
    }

    public enum AMCPageCmdId
    {
        PageChange,
        SwitchNext,
        SwitchPrev,
        GetCurrentMenuType
    }

    public enum AMCDialogId
    {
        FailMessageBox,
        ShowCoverDesigner,
        ShowDiscInfo,
        ShowEraseDisc,
        ShowFaDialog,
        ShowFormatDlg,
        ShowKeyShortCuts,
        ShowKwikMediaDialog
    }

    public enum PageTimelineLocation
    {
        Normal,
        TimelineTop
    }

    /// <summary>
    /// The work an open project is for.
    /// </summary>
    public enum ProjectKind
    {
        None,
        Editing,
        Disc,
        EditableDisc,
        Capture,
        RecordToDisc
    }

    /// <summary>
    /// The engine's open project, as a .nvc file holds it.
    /// </summary>
    public class EngineProject
    {
        public ProjectKind Kind { get; set; }
        public ProjectType DiscType { get; set; }
        public AVCHDMedium_Mode AvchdMode { get; set; }
        public TitleLoadInfo Title { get; set; } = new TitleLoadInfo();

        [XmlIgnore]
        public string Path { get; set; }

        [XmlIgnore]
        public bool IsChanged { get; set; }
    }

    public class DeviceInfo
    {
        public string DeviceName { get; set; }
        public char DriveLetter { get; set; }
    }

    public class ExpressButtonStatus
    {
        public ExpressButtonStatus(MenuItemID id, bool enable)
        {
            ID = id;
            Show = true;
            Enable = enable;
        }

        public MenuItemID ID { get; private set; }
        public bool Show { get; private set; }
        public bool Enable { get; private set; }
    }

    public static class AMCMethods
    {
        // Messages of the main window and the toolbar, and the values of SelleVan.PageId and
        // SelleVan.StartPageType.
        private const int WM_SWITCHPAGE = 0x0C34;
        private const int WM_UPDATETITLE = 0x0C35;
        private const int WM_APP_BURNING = 0x0C39;
        private const int WM_RECENT_PROJECT = 0x0C3F;
        private const int WM_NEWAUTOSAVEPROJECT = 0x0C40;
        private const int WM_SYNCTOTITLE = 0x0C42;
        private const int WM_OPEN_MEDIAFILE_EXTERNALLY = 0x0C43;
        private const int WM_MAKEMOVIE_EXTERNALLY = 0x0C44;
        private const int WM_COPYDATA = 0x004A;
        private const int WM_KEYDOWN = 0x0100;
        private const int VK_F1 = 0x70;
        private const int WM_TOOLBAR_BUTTON_SAVE = 3226;
        private const int WM_TOOLBAR_BUTTON_NEXT = 3228;
        private const int WM_TOOLBAR_BUTTON_ABORT = 3231;
        private const int WM_TOOLBAR_BUTTON_BURN = 3232;
        private const int WM_TOOLBAR_BUTTON_WRITE = 3233;
        private const int WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT = 3235;
        private const string ProjectFilter = "Ellemex Video projects (*.nvc)|*.nvc";

        private enum Page { None = 0, Start = 1, CaptureToHD = 2, CaptureToMedia = 3, Content = 4, AVChapters = 5, Preview = 7, RecordSetup = 8, Record = 9, Editing = 10, PVRChapters = 11, Export = 12, MenuAuthoring = 20 }

        private enum StartMenu { Normal = 0, CaptureToHardDiscContinue = 1, EditContinue = 2, BurnContinue = 3, RecordToDiscContinue = 4 }

        private static IntPtr _mainWindow;
        private static Page _currentPage;
        private static Page _previousPage;
        private static bool _isBurning;
        private static string _pageData;
        private static Page _nextPage;

        internal static EngineProject Project { get; private set; } = new EngineProject();

        public static bool AMCInit()
        {
            return true;
        }

        public static void AMCUnInit()
        {
        }

        /// <summary>
        /// Export's hardware acceleration belongs to the renderer, which is not part of this build.
        /// </summary>
        public static void GetExportHWAOption()
        {
        }

        /// <summary>
        /// Another program hands media over with WM_COPYDATA, the UTF-16 file list as its data; the
        /// list goes on to the main window as a string of this process. F1 asks for help.
        /// </summary>
        public static void MessageHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == WM_COPYDATA)
            {
                var data = (CopyData)Marshal.PtrToStructure(lParam, typeof(CopyData));
                if (data.Id == (IntPtr)WM_OPEN_MEDIAFILE_EXTERNALLY || data.Id == (IntPtr)WM_MAKEMOVIE_EXTERNALLY)
                {
                    Send((int)data.Id, Marshal.PtrToStringUni(data.Data, data.Size / 2).TrimEnd('\0'));
                }
            }
            else if (msg == WM_KEYDOWN && wParam == (IntPtr)VK_F1)
            {
                ShowMessage("Help belongs to the native engine, which is not part of this build.");
            }
        }

        public static void DialogHandler(AMCDialogId id, IntPtr wParam, IntPtr lParam)
        {
            ShowMessage(id + ": this dialog belongs to the native engine, which is not part of this build.");
        }

        public static bool CommandHandler(AMCCommandId id, IntPtr wParam = default(IntPtr), IntPtr lParam = default(IntPtr))
        {
            switch (id)
            {
                case AMCCommandId.AMCLoadFile:
                    // A path, or an auto-saved copy and the document it belongs to, CRLF between.
                    _mainWindow = wParam;
                    string names = Marshal.PtrToStringUni(lParam);
                    if (string.IsNullOrEmpty(names))
                    {
                        return true;
                    }
                    string[] paths = names.Split(new[] { "\r\n" }, StringSplitOptions.None);
                    return Load(paths[0], paths.Length > 1 ? paths[1] : paths[0]);
                case AMCCommandId.START_LOAD_PROJECT:
                    string path = Marshal.PtrToStringUni(wParam);
                    return AskToCloseProject() && Load(path, path);
                case AMCCommandId.OPEN_PROJECT_AUTO:
                    path = AskOpenPath(ProjectFilter);
                    return path != null && AskToCloseProject() && Load(path, path);
                case AMCCommandId.OPEN_WLMM_PROJECT:
                    return OpenMovieMakerProject();
                case AMCCommandId.SaveProject:
                case AMCCommandId.SaveFile:
                case AMCCommandId.SaveChapter:
                    return Save(false);
                case AMCCommandId.SaveProjectAs:
                case AMCCommandId.SaveAsFile:
                case AMCCommandId.SaveAsChapter:
                    return Save(true);
                case AMCCommandId.AutoSaveProject:
                    return AutoSave();
                case AMCCommandId.CheckWriteAccessToAutoSaveFolder:
                    return CheckWriteAccess(AppData.AutoSaveFolder);
                case AMCCommandId.AMCCheckNeedCancelExit:
                    return !_isBurning;
                case AMCCommandId.AMCCheckSavingState:
                    return AskToCloseProject();
                case AMCCommandId.SWITCH_TO_EDIT_VIEW:
                    return Project.Kind == ProjectKind.Editing ? SwitchTo(Page.Editing) : New(ProjectKind.Editing);
                case AMCCommandId.AMCCmdLineFile:
                case AMCCommandId.Home2EditingCommand:
                case AMCCommandId.START_NEW_PROJECT:
                    return New(ProjectKind.Editing);
                case AMCCommandId.START_NEW_PROJECT_WITH_TYPE:
                case AMCCommandId.ProjectSetThumbnail:
                    return New(ProjectKind.Disc, (ProjectType)(int)wParam, (AVCHDMedium_Mode)(int)lParam);
                case AMCCommandId.START_NEW_PROJECT_EDITABLE_DVD:
                case AMCCommandId.NotifyMediumSelection:
                case AMCCommandId.EDIT_CURRENT_DISC:
                    return New(ProjectKind.EditableDisc);
                case AMCCommandId.CAPTURE_TO_HARDDISK:
                    return New(ProjectKind.Capture);
                case AMCCommandId.RECORD_DIRECTLY_TO_DISC:
                    return New(ProjectKind.RecordToDisc);
                case AMCCommandId.CAPTURE_TO_DISC_AGAIN:
                    return SwitchTo(Page.CaptureToMedia);
                case AMCCommandId.MODIFY_AUTHORING_PROJECT:
                    return SwitchTo(Order()[0]);
                case AMCCommandId.CAN_MODIFY_AUTHORING_PROJECT:
                    return Project.Kind == ProjectKind.Disc;
                case AMCCommandId.BURN_AGAIN:
                    return SwitchTo(Page.RecordSetup);
                case AMCCommandId.OPEN_EXPORT_TAB:
                    return SwitchTo(Page.Export);
                case AMCCommandId.Export:
                    if (_currentPage != Page.Export)
                    {
                        return SwitchTo(Page.Export);
                    }
                    ShowMessage("Exporting needs the renderer of the native engine, which is not part of this build.");
                    return false;
                case AMCCommandId.BurnDiscImage:
                    ShowMessage("Burning a disc image needs the burner of the native engine, which is not part of this build.");
                    return false;
                case AMCCommandId.Backtohome:
                    return SwitchTo(Page.Start);
                case AMCCommandId.AddPageData:
                    // The dropped files, CRLF between, for the disc project the drop then starts.
                    _pageData = Marshal.PtrToStringUni(wParam);
                    return true;
                case AMCCommandId.StartStopBurn:
                    SetBurning(!_isBurning);
                    return true;
                case AMCCommandId.EjectDisc:
                    return !_isBurning;
                case AMCCommandId.SwitchDiscFormat:
                    // Without a type this only asks whether the project's format can be switched.
                    if (Project.Kind != ProjectKind.Disc)
                    {
                        return false;
                    }
                    if (wParam != IntPtr.Zero)
                    {
                        Project.DiscType = (ProjectType)(int)wParam;
                        Project.AvchdMode = (AVCHDMedium_Mode)(int)lParam;
                        Project.IsChanged = true;
                        UpdateSaveButton();
                    }
                    return true;
                case AMCCommandId.DragDrawEnable:
                    // The start page has loaded: a project started on the page shown before goes on.
                    if (wParam != IntPtr.Zero && _nextPage != Page.None)
                    {
                        SwitchTo(_nextPage);
                        _nextPage = Page.None;
                    }
                    return true;
                case AMCCommandId.QUERY_CONTENT_INSTALLED:
                    return Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content"));
                case AMCCommandId.Undo:
                case AMCCommandId.Redo:
                case AMCCommandId.AbortExport:
                    // The engine's own pages keep no history here, and no export runs.
                    return false;
                default:
                    // Page activation, timeline location, drawing and configuration notices.
                    return true;
            }
        }

        public static int PageHandler(AMCPageCmdId id, IntPtr wParam, IntPtr lParam)
        {
            Page[] order = Order();
            int index = Array.IndexOf(order, _currentPage);
            switch (id)
            {
                case AMCPageCmdId.PageChange:
                    _currentPage = (Page)(int)wParam;
                    _previousPage = (Page)(int)lParam;
                    UpdateSaveButton();
                    // The engine shows the buttons that lead on from its pages; the record page burns
                    // the project.
                    if (_currentPage == Page.Content)
                    {
                        Post(WM_TOOLBAR_BUTTON_NEXT, 1, 1);
                        Post(WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT, 1, 1);
                    }
                    else if (_currentPage == Page.RecordSetup)
                    {
                        Post(Project.AvchdMode > AVCHDMedium_Mode.AM_AVCHD_DISC ? WM_TOOLBAR_BUTTON_WRITE : WM_TOOLBAR_BUTTON_BURN, 1, 1);
                        Post(WM_TOOLBAR_BUTTON_SWITCHDISCFORMAT, 1, Project.Kind == ProjectKind.Disc ? 1 : 0);
                    }
                    else if (_currentPage == Page.Record && !_isBurning)
                    {
                        SetBurning(true);
                    }
                    return 0;
                case AMCPageCmdId.SwitchNext:
                    // After the project's last page comes the start page's continue menu.
                    SwitchTo(index >= 0 && index + 1 < order.Length ? order[index + 1] : Page.Start);
                    return 1;
                case AMCPageCmdId.SwitchPrev:
                    // Back from a page outside the order returns where the user came from.
                    SwitchTo(index > 0 ? order[index - 1] : index == 0 ? Page.Start : _previousPage);
                    return 1;
                default:
                    return (int)StartMenuOfProject();
            }
        }

        private static StartMenu StartMenuOfProject()
        {
            switch (Project.Kind)
            {
                case ProjectKind.Capture:
                    return StartMenu.CaptureToHardDiscContinue;
                case ProjectKind.Editing:
                    return StartMenu.EditContinue;
                case ProjectKind.Disc:
                case ProjectKind.EditableDisc:
                    return StartMenu.BurnContinue;
                case ProjectKind.RecordToDisc:
                    return StartMenu.RecordToDiscContinue;
                default:
                    return StartMenu.Normal;
            }
        }

        /// <summary>
        /// The pages of the open project, in the order Next walks them.
        /// </summary>
        private static Page[] Order()
        {
            switch (Project.Kind)
            {
                case ProjectKind.Editing:
                    return new[] { Page.Editing };
                case ProjectKind.Disc:
                    return Project.DiscType == ProjectType.DVDX
                        ? new[] { Page.Content, Page.AVChapters, Page.RecordSetup, Page.Record }
                        : new[] { Page.Content, Page.MenuAuthoring, Page.Preview, Page.RecordSetup, Page.Record };
                case ProjectKind.EditableDisc:
                    return new[] { Page.PVRChapters, Page.RecordSetup, Page.Record };
                case ProjectKind.Capture:
                    return new[] { Page.CaptureToHD };
                case ProjectKind.RecordToDisc:
                    return new[] { Page.CaptureToMedia };
                default:
                    return new[] { Page.Start };
            }
        }

        private static bool SwitchTo(Page page)
        {
            Post(WM_SWITCHPAGE, (int)page);
            return true;
        }

        /// <summary>
        /// Shows the open project's first page; when that page is shown now, the start page comes
        /// between, so that the page loads the new project.
        /// </summary>
        private static bool SwitchToFirstPage()
        {
            if (Order()[0] != _currentPage)
            {
                return SwitchTo(Order()[0]);
            }
            _nextPage = _currentPage;
            return SwitchTo(Page.Start);
        }

        /// <summary>
        /// The engine's pages show Save enabled while the project has unsaved changes; the editing
        /// page sets its own.
        /// </summary>
        private static void UpdateSaveButton()
        {
            if (_currentPage != Page.Editing)
            {
                Post(WM_TOOLBAR_BUTTON_SAVE, 1, Project.IsChanged ? 1 : 0);
            }
        }

        /// <summary>
        /// Starts a project, after the open one may be saved; the dropped files become its items,
        /// and a disc started from an editing project holds that project's movie.
        /// </summary>
        private static bool New(ProjectKind kind, ProjectType discType = ProjectType.PT_UNKNOWN, AVCHDMedium_Mode avchdMode = AVCHDMedium_Mode.ProjectType_None)
        {
            if (!AskToCloseProject())
            {
                return false;
            }
            bool fromEditing = Project.Kind == ProjectKind.Editing && (kind == ProjectKind.Disc || kind == ProjectKind.EditableDisc) && _pageData == null;
            Project = new EngineProject { Kind = kind, DiscType = discType, AvchdMode = avchdMode, Title = fromEditing ? Project.Title : new TitleLoadInfo() };
            if (_pageData != null)
            {
                Project.Title.Items.AddRange(_pageData.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
                _pageData = null;
            }
            UpdateTitle();
            return SwitchToFirstPage();
        }

        /// <summary>
        /// Opens a project file as the given document; an auto-saved copy of another document
        /// opens with unsaved changes.
        /// </summary>
        private static bool Load(string file, string documentPath)
        {
            try
            {
                using (var stream = File.OpenRead(file))
                {
                    Project = (EngineProject)new XmlSerializer(typeof(EngineProject)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                return false;
            }
            Project.Path = string.IsNullOrEmpty(documentPath) ? null : documentPath;
            Project.IsChanged = file != documentPath;
            if (Project.Path != null)
            {
                Send(WM_RECENT_PROJECT, Project.Path);
            }
            UpdateTitle();
            return SwitchToFirstPage();
        }

        private static bool Save(bool saveAs)
        {
            if (Project.Kind == ProjectKind.None)
            {
                return false;
            }
            string path = saveAs || Project.Path == null ? AskSavePath() : Project.Path;
            if (path == null || !Write(path))
            {
                return false;
            }
            Project.Path = path;
            Project.IsChanged = false;
            Send(WM_RECENT_PROJECT, path);
            UpdateTitle();
            UpdateSaveButton();
            return true;
        }

        /// <summary>
        /// Writes the open project into the auto-save folder and tells the main window where.
        /// </summary>
        private static bool AutoSave()
        {
            if (Project.Kind == ProjectKind.None)
            {
                return true;
            }
            Directory.CreateDirectory(AppData.AutoSaveFolder);
            string file = Path.Combine(AppData.AutoSaveFolder, (Project.Path == null ? "Untitled" : Path.GetFileNameWithoutExtension(Project.Path)) + ".nvc");
            if (!Write(file))
            {
                return false;
            }
            Send(WM_NEWAUTOSAVEPROJECT, Project.Path ?? string.Empty, file);
            return true;
        }

        private static bool Write(string path)
        {
            try
            {
                using (var stream = File.Create(path))
                {
                    new XmlSerializer(typeof(EngineProject)).Serialize(stream, Project);
                }
                return true;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                return false;
            }
        }

        private static bool CheckWriteAccess(string folder)
        {
            try
            {
                Directory.CreateDirectory(folder);
                string probe = Path.Combine(folder, Path.GetRandomFileName());
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
                return false;
            }
        }

        private static void UpdateTitle()
        {
            Send(WM_UPDATETITLE, Project.Path == null ? string.Empty : Path.GetFileNameWithoutExtension(Project.Path), Project.Path ?? string.Empty);
        }

        private static void SetBurning(bool isBurning)
        {
            _isBurning = isBurning;
            Post(WM_APP_BURNING, isBurning ? 1 : 0);
            Post(WM_TOOLBAR_BUTTON_ABORT, 1, isBurning ? 1 : 0);
        }

        private static void Post(int msg, int wParam, int lParam = 0)
        {
            if (_mainWindow != IntPtr.Zero)
            {
                NativeMethods.PostMessage(_mainWindow, msg, (IntPtr)wParam, (IntPtr)lParam);
            }
        }

        private static void Send(int msg, string wParam, string lParam = null)
        {
            if (_mainWindow == IntPtr.Zero)
            {
                return;
            }
            IntPtr w = Marshal.StringToHGlobalUni(wParam);
            IntPtr l = Marshal.StringToHGlobalUni(lParam);
            NativeMethods.SendMessage(_mainWindow, msg, w, l);
            Marshal.FreeHGlobal(w);
            Marshal.FreeHGlobal(l);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CopyData
        {
            public IntPtr Id;
            public int Size;
            public IntPtr Data;
        }

        #region The engine's own dialogs, kept apart so that no other path needs WPF

        /// <summary>
        /// Asks whether to save a project with unsaved changes; Cancel answers false. The editing
        /// page first writes its latest edits into the title.
        /// </summary>
        private static bool AskToCloseProject()
        {
            if (_currentPage == Page.Editing)
            {
                Send(WM_SYNCTOTITLE, null);
            }
            return Project.Kind == ProjectKind.None || !Project.IsChanged || AskToSave();
        }

        private static bool AskToSave()
        {
            switch (MessageBox.Show("Save the changes to the project?", "SelleVan", MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Yes:
                    return Save(false);
                case MessageBoxResult.No:
                    return true;
                default:
                    return false;
            }
        }

        private static string AskOpenPath(string filter)
        {
            var dialog = new OpenFileDialog { Filter = filter };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private static string AskSavePath()
        {
            var dialog = new SaveFileDialog { Filter = ProjectFilter };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private static void ShowMessage(string text)
        {
            MessageBox.Show(text, "SelleVan");
        }

        /// <summary>
        /// Opens the media files of a Windows Live Movie Maker project in a new editing project.
        /// </summary>
        private static bool OpenMovieMakerProject()
        {
            string path = AskOpenPath("Windows Live Movie Maker projects (*.wlmp)|*.wlmp");
            if (path == null)
            {
                return false;
            }
            EditingUI.EditingViewSolution.Manager.SetPreAddedFiles(XDocument.Load(path).Descendants("MediaItem")
                .Select(item => (string)item.Attribute("filePath")).Where(file => file != null).ToArray());
            return New(ProjectKind.Editing);
        }

        #endregion

        public static class ExpressFunc
        {
            /// <summary>
            /// The machine's optical drives; DriveInfo can't tell readers from recorders, so each
            /// is listed for every device type.
            /// </summary>
            public static List<DeviceInfo> GetDeviceNameList(ExEllemexDeviceType deviceType, string mediaType)
            {
                return DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.CDRom)
                    .Select(drive => new DeviceInfo { DeviceName = drive.Name, DriveLetter = drive.Name[0] }).ToList();
            }

            public static TitleLoadInfo GetTitleInfo()
            {
                return Project.Title;
            }

            /// <summary>
            /// Takes the editor's title; other items than before are a change of the project.
            /// </summary>
            public static void SetTitleInfo(TitleLoadInfo info, bool isAutoSave = false)
            {
                if (!info.Items.SequenceEqual(Project.Title.Items))
                {
                    Project.IsChanged = true;
                }
                Project.Title = info;
            }

            /// <summary>
            /// This engine has no PowerPoint import.
            /// </summary>
            public static bool IsImportingPPT()
            {
                return false;
            }

            /// <summary>
            /// Which start page entries the open project and the machine allow.
            /// </summary>
            public static List<ExpressButtonStatus> UpdateExpressButtonStatus(int startPageType)
            {
                bool hasProject = Project.Kind != ProjectKind.None;
                bool hasDrive = GetDeviceNameList(ExEllemexDeviceType.Recorder, "DISC").Count > 0;
                bool isDisc = Project.Kind == ProjectKind.Disc;
                return new List<ExpressButtonStatus>
                {
                    new ExpressButtonStatus(MenuItemID.Express_Save, hasProject && Project.IsChanged),
                    new ExpressButtonStatus(MenuItemID.Express_SaveAs, hasProject),
                    new ExpressButtonStatus(MenuItemID.Express_Export, Project.Kind == ProjectKind.Editing && Project.Title.Items.Count > 0),
                    new ExpressButtonStatus(MenuItemID.Express_CaptureToHardDisk, !_isBurning),
                    new ExpressButtonStatus(MenuItemID.Express_RecordDirectlyToDisc, hasDrive && !_isBurning),
                    new ExpressButtonStatus(MenuItemID.Express_EditableDVD, hasDrive),
                    new ExpressButtonStatus(MenuItemID.Express_Burn2BD, hasDrive),
                    new ExpressButtonStatus(MenuItemID.Express_ModifyAuthoringProject, isDisc),
                    new ExpressButtonStatus(MenuItemID.Express_BurnAgain, isDisc && hasDrive)
                };
            }
        }
    }
}
