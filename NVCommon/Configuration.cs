/*
 * Holds the program's settings as a tree of section objects and moves them to and from one XML
 * file with XmlSerializer. Load builds an instance from the file, or falls back to a fresh
 * instance whose property initializers give the defaults. AppSolution.Configuration calls Load
 * once and shares that instance, so every reader sees the same objects. Callers such as the
 * settings dialog and UserDataConfig.Reset change the shared instance first and then call Save,
 * which writes the whole tree back under a lock.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using SelleVan.Common.Local;

namespace SelleVan.Common
{
    /// <summary>
    /// The program's settings, kept as XML in the app-data folder.
    /// </summary>
    public class Configuration
    {
        #region Sections

        /// <summary>
        /// Each section starts out holding its defaults. XmlSerializer builds the object through
        /// these initializers and then sets only the elements the file holds, so a section or
        /// property missing from an older file keeps its default.
        /// </summary>
        public ProjectsSection Projects { get; set; } = new ProjectsSection();
        public MainWindowSection MainWindow { get; set; } = new MainWindowSection();
        public TimelineSection Timeline { get; set; } = new TimelineSection();
        public EditingSection Editing { get; set; } = new EditingSection();
        public DebugSection Debug { get; set; } = new DebugSection();
        public DropZoneSection DropZone { get; set; } = new DropZoneSection();
        public DocTypesSection DocTypes { get; set; } = new DocTypesSection();
        public UserDataSection UserData { get; set; } = new UserDataSection();

        public class ProjectsSection
        {
            public string AutoLoadProject { get; set; } = string.Empty;
            /// <summary>
            /// Minutes between two auto-saves.
            /// </summary>
            public int AutoSaveInterval { get; set; } = 10;
            public string DocPathNameForAutoSave { get; set; } = string.Empty;
            public bool IsAutoLoadEnable { get; set; }
            public bool IsAutoSaveEnable { get; set; } = true;
            public bool IsExitNormally { get; set; } = true;
            public bool IsRecentProjectsVisible { get; set; } = true;
            public string LastAutoSavedProject { get; set; } = string.Empty;
            public int MaxProjectsCount { get; set; } = 10;
        }

        public class MainWindowSection
        {
            /// <summary>
            /// 0 normal, 1 maximized.
            /// </summary>
            public int ShowMode { get; set; }
            /// <summary>
            /// Restored window rectangle, in pixels.
            /// </summary>
            public Rect StarupRect { get; set; } = new Rect(40, 40, 1024, 720);
        }

        public class TimelineSection
        {
            public ProjectMode LastProjectMode { get; set; } = ProjectMode.Express;
        }

        public class EditingSection
        {
            public bool UseSystemDefaultStyle { get; set; }
        }

        public class DebugSection
        {
            public bool IsEditingDebugEnable { get; set; }
        }

        public class DropZoneSection
        {
            /// <summary>
            /// Starts as Unset, so a drop asks which kind of project to open until the user picks
            /// one in the settings dialog.
            /// </summary>
            public DropZoneProjectType DropZoneProjectType { get; set; } = DropZoneProjectType.Unset;
        }

        /// <summary>
        /// The document types this installation offers.
        /// </summary>
        public class DocTypesSection
        {
            public bool AVCHD { get; set; } = true;
            public bool BluRay { get; set; } = true;
            public bool DVDVR { get; set; } = true;
            public bool DVDVideo { get; set; } = true;
            public bool ImportAVCHD { get; set; } = true;
            public bool MiniDVD { get; set; } = true;
            public bool Movie { get; set; } = true;
        }

        public class UserDataSection
        {
            /// <summary>
            /// Whether the user agreed to usage data being collected.
            /// </summary>
            public bool CanCollectData { get; set; }
            /// <summary>
            /// Stays at DateTime.MinValue until UserDataConfig.Reset records the time of a
            /// collection.
            /// </summary>
            public DateTime LastDataCollectTime { get; set; } = DateTime.MinValue;
        }

        #endregion

        #region Methods

        private static readonly object _fileLock = new object();

        /// <summary>
        /// Reading AppDataFolder creates the folder, so File.Create in Save finds its directory
        /// even on first run.
        /// </summary>
        public static string FilePath => Path.Combine(AppData.AppDataFolder, "Configuration.xml");

        /// <summary>
        /// Reads the configuration file; a missing or unreadable file gives the defaults.
        /// </summary>
        public static Configuration Load()
        {
            // Every exception is caught here: a missing file or folder, a locked file, or XML that
            // does not match these types all end in a traced message and a new instance with the
            // defaults.
            try
            {
                using (var stream = File.OpenRead(FilePath))
                {
                    return (Configuration)new XmlSerializer(typeof(Configuration)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                NVTrace.TraceOutput("Configuration defaults are used: " + ex.Message);
                return new Configuration();
            }
        }

        public void Save()
        {
            try
            {
                // File.Create replaces any existing content. The lock keeps two saves from this
                // process from writing into the same file at once.
                lock (_fileLock)
                {
                    using (var stream = File.Create(FilePath))
                    {
                        new XmlSerializer(typeof(Configuration)).Serialize(stream, this);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are traced, not rethrown, so a caller cannot tell whether the settings
                // reached the disk.
                NVTrace.ExceptionOutput(ex);
            }
        }

        #endregion
    }
}
