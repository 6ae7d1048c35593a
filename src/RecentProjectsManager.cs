/*
 * Keeps a most-recent-first list of project paths in an observable collection and persists it as
 * XML in the app data folder. Load reads the size limit from configuration and replaces the list
 * from Projects.xml. Add, OpenProject, RemoveProject and a real move by MoveToTop each change the
 * list and then call Save, which writes at most _maxCount leading entries. OpenProject asks the
 * AMC command handler to load the file, drops entries whose file is gone and records .nvc paths as
 * the auto-load project, while RecentProject items call back into the shared Instance.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using SelleVan.Common;
using SelleVan.Common.Local;

namespace SelleVan
{
    public class RecentProjectsManager : SingletonObject<RecentProjectsManager>
    {
        /// <summary>
        /// Index 0 is the most recent entry; Add inserts there and MoveToTop moves entries there.
        /// </summary>
        public ObservableCollection<IRecentProject> Projects { get; private set; }

        // Store the recent history
        private string _projectsPath = AppData.AppDataFolder + @"\Projects.xml";
        /// <summary>
        /// Assigned only by Load. Save writes the smaller of Count and this limit, so with 12
        /// entries and a limit of 10 the first 10 are written and the rest stay in memory until the
        /// next Load.
        /// </summary>
        private int _maxCount;

        /// <summary>
        /// Private, so callers reach the list through the shared Instance.
        /// </summary>
        private RecentProjectsManager()
        {
            Projects = new ObservableCollection<IRecentProject>();
        }

        /// <summary>
        /// An entry already at index 0 is neither moved nor saved.
        /// </summary>
        private void MoveToTop(int oldIndex)
        {
            if (oldIndex == 0)
            {
                return;
            }

            Projects.Move(oldIndex, 0);
            Save();
        }

        /// <summary>
        /// Saves even when the project was not in the list; the result reports whether anything was
        /// removed.
        /// </summary>
        public bool RemoveProject(IRecentProject project)
        {
            var removeRet = Projects.Remove(project);
            Save();
            return removeRet;
        }

        /// <summary>
        /// An empty path returns before tracking, loading or any list change.
        /// </summary>
        public void OpenProject(IRecentProject project)
        {
            var path = project.FullPath;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            GAnalyticsHelper.Instance.TrackEvent("Level 3",
                    "Open Ellemex Video project", "General", "Home screen");
            // Try load project
            var ptr = Marshal.StringToHGlobalUni(path);
            // The path is passed as an unmanaged UTF-16 string and freed as soon as the call
            // returns; the result gates the auto-load update below.
            var ret = AMCMethods.CommandHandler(AMCCommandId.START_LOAD_PROJECT, ptr, IntPtr.Zero);
            Marshal.FreeHGlobal(ptr);

            //Remove invalid path from recent history
            if (!File.Exists(project.FullPath))
            {
                // RemoveProject saves, and the return skips the move to the top.
                RemoveProject(project);
                return;
            }

            //Save the last opened project file
            if (ret && Path.GetExtension(path).ToLower() == ".nvc" &&
                AppSolution.Configuration.Projects.AutoLoadProject != path)
            {
                // Updated only after a successful load of an .nvc path that differs from the
                // stored one, so an unchanged path causes no configuration write.
                AppSolution.Configuration.Projects.AutoLoadProject = path;
                AppSolution.Configuration.Save();
            }
            
            // Moves the opened entry to the top and saves.
            MoveToTop(Projects.IndexOf(project));
        }

        public void Add(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // The extension test ignores case: "a.NVC" is accepted, "a.txt" is ignored.
            if (Path.GetExtension(path).ToLower() != ".nvc")
            {
                return;
            }

            // Check if already exsits
            foreach (var iProject in Projects)
            {
                // Duplicates are found ignoring case, so "C:\P\A.nvc" matches "c:\p\a.nvc" and the
                // existing entry is moved instead of a second one being added.
                if (iProject.FullPath.ToLower().CompareTo(path.ToLower()) == 0)
                {
                    MoveToTop(Projects.IndexOf(iProject));
                    return;
                }
            }

            var recentProject = new RecentProject(path);
            Projects.Insert(0, recentProject);
            Save();
        }

        public bool Load()
        {
            // Read before the file check, so the limit is set even when no history file exists.
            _maxCount = AppSolution.Configuration.Projects.MaxProjectsCount;

            try
            {
                SerializableProjects serializableProjects = null;

                // Without a file, serializableProjects stays null and the method returns false
                // with the list untouched.
                if (File.Exists(_projectsPath))
                {
                    using (var readStream = new FileStream(_projectsPath, FileMode.Open))
                    {
                        readStream.Seek(0, SeekOrigin.Begin);
                        var serializer = new XmlSerializer(typeof(SerializableProjects));
                        serializableProjects = serializer.Deserialize(readStream) as SerializableProjects;

                        readStream.Close();
                    }
                }

                if (serializableProjects == null)
                {
                    return false;
                }

                // Cleared only after deserialization succeeds, so stored entries replace the
                // current list and are not merged into it; the limit is not applied here.
                Projects.Clear();

                // Add
                for (var i = 0; i < serializableProjects.FullPaths.Length; i++)
                {
                    Projects.Add(new RecentProject(serializableProjects.FullPaths[i]));
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
                return false;
            }
            return true;
        }

        public bool Save()
        {
            try
            {
                // The XML is built in memory first, so a serializer failure throws before the file
                // is opened with Create, leaving the old file intact.
                using (var memStream = new MemoryStream())
                {
                    // Serialize to xml
                    var serializableProjects = new SerializableProjects();

                    var count = Projects.Count > _maxCount ? _maxCount : Projects.Count;
                    serializableProjects.FullPaths = new string[count];

                    for (var i = 0; i < count; i++)
                    {
                        serializableProjects.FullPaths[i] = Projects[i].FullPath;
                    }

                    // Serialize
                    var serializer = new XmlSerializer(typeof(SerializableProjects));
                    serializer.Serialize(memStream, serializableProjects);

                    // Save
                    memStream.Seek(0, SeekOrigin.Begin);
                    // Create truncates an existing file, so the buffer replaces its whole content.
                    using (Stream fileStream = new FileStream(_projectsPath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        fileStream.Write(memStream.ToArray(), 0, (int)memStream.Length);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is logged and reported as false.
                NVTrace.ExceptionOutput(exception);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Defines the XML shape of the history file, with FullPaths written in list order.
    /// </summary>
    public class SerializableProjects : SerializableObject
    {
        public string[] FullPaths;

        #region SerializableObject

        /// <summary>
        /// Excluded from the XML; the constructor instead stamps Version with the same constant 1.
        /// </summary>
        [XmlIgnore]
        public override int DefinitionVersion
        {
            get { return DEFINITIONVERSION; }
        }

        private const int DEFINITIONVERSION = 1;

        public SerializableProjects()
        {
            Version = DEFINITIONVERSION;
        }

        #endregion
    }
}
