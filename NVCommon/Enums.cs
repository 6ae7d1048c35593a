namespace SelleVan.Common
{
    /// <summary>
    /// Disc project types; the values are the engine's.
    /// </summary>
    public enum ProjectType
    {
        PT_UNKNOWN = 0,
        PT_DVD = 1,
        DvdVideo = PT_DVD,
        PT_MINIDVD = 2,
        MiniDvd = PT_MINIDVD,
        PT_BRD = 3,
        BluRayDisc = PT_BRD,
        PT_AVCHDDVD = 4,
        DVDX = PT_AVCHDDVD,
        SuperVcd = 5,
        Vcd = 6
    }

    /// <summary>
    /// Where an AVCHD project is written.
    /// </summary>
    public enum AVCHDMedium_Mode
    {
        ProjectType_None = 0,
        AM_AVCHD_DISC = 1,
        ProjectType_Disc = AM_AVCHD_DISC,
        AM_AVCHD_FOLDER = 2,
        ProjectType_Harddisk = AM_AVCHD_FOLDER,
        AM_AVCHD_SD = 3,
        ProjectType_MemStick = AM_AVCHD_SD,
        AM_AVCHD_SDHC = 4,
        ProjectType_SDCard = AM_AVCHD_SDHC
    }

    public enum MiniDVDMode
    {
        MDM_OFF = 0,
        MDM_ON = 1
    }

    public enum ExEllemexDeviceType
    {
        Reader,
        Recorder,
        DEV_DVDRAM
    }

    /// <summary>
    /// The mode the editing view opens in.
    /// </summary>
    public enum ProjectMode
    {
        Express,
        Advance,
        Editing
    }

    /// <summary>
    /// What a drop on the start page opens; Unset asks each time.
    /// </summary>
    public enum DropZoneProjectType
    {
        Unset = 0,
        EditingProject = 1,
        EllemexEDIT = EditingProject,
        AuthoringProject = 2
    }

    /// <summary>
    /// Start page entries whose state the engine reports.
    /// </summary>
    public enum MenuItemID
    {
        None = 0,
        Express_RecordDirectlyToDisc,
        Express_CaptureToHardDisk,
        Express_Export,
        Express_Save,
        Express_SaveAs,
        Express_ModifyAuthoringProject,
        Express_BurnAgain,
        Express_Burn2BD,
        Express_EditableDVD
    }
}
