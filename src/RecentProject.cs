using System.Windows.Input;

using SelleVan.Common;

namespace SelleVan
{
    /// <summary>
    /// One entry of the recent list. Its commands pass this instance to the singleton manager,
    /// which finds the entry by reference.
    /// </summary>
    internal class RecentProject : IRecentProject
    {
        public RecentProject(string path)
        {
            FullPath = path;
        }

        /// <summary>
        /// Get or set project path
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// Gets the command for open recent project
        /// </summary>
        public ICommand OpenRecentProjectCommand
        {
            // Each read builds a new command instance.
            get { return new DelegateCommand<object>(OpenRecentProject); }
        }

        /// <summary>
        /// Gets the command for remove recent project
        /// </summary>
        public ICommand RemoveRecentProjectCommand
        {
            get { return new DelegateCommand<object>(RemoveRecentProject); }
        }

        /// <summary>
        /// Open project
        /// </summary>
        public void OpenRecentProject(object sender)
        {
            RecentProjectsManager.Instance.OpenProject(this);
        }

        /// <summary>
        /// Remove project from recent list
        /// </summary>
        /// <param name="sender"></param>
        public void RemoveRecentProject(object sender)
        {
            RecentProjectsManager.Instance.RemoveProject(this);
        }
    }
}
