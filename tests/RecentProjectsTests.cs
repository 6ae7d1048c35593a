/*
 * Exercises the shared RecentProjectsManager: which paths it accepts, their order, the limit set
 * in the configuration, keeping the list through Save and Load, and the remove and open commands
 * of each entry. The manager and the configuration are process-wide, so parallel test runs are
 * turned off for the assembly, and each test starts from an emptied, saved list.
 */
using System;
using System.IO;
using System.Linq;
using SelleVan.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelleVan.Tests
{
    public class RecentProjectsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly RecentProjectsManager _manager = RecentProjectsManager.Instance;

        public RecentProjectsTests()
        {
            Directory.CreateDirectory(_folder);
            // The limit of three is set and saved before the list is reset, and the maximum test
            // depends on it.
            AppSolution.Configuration.Projects.MaxProjectsCount = 3;
            AppSolution.Configuration.Save();
            // Clearing, saving and loading leaves both the in-memory list and the stored list
            // empty, whatever an earlier test left behind.
            _manager.Projects.Clear();
            _manager.Save();
            _manager.Load();
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string[] Paths => _manager.Projects.Select(project => project.FullPath).ToArray();

        private string ProjectFile(string name)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, "<EngineProject />");
            return path;
        }

        [Fact]
        public void NewProjectGoesOnTopAndKnownOneMovesUp()
        {
            _manager.Add("/p/a.nvc");
            _manager.Add("/p/b.NVC");
            _manager.Add("/p/A.nvc");
            _manager.Add("/p/movie.mp4");
            _manager.Add(null);

            // A.nvc differs from a.nvc only in case, so it adds no entry and the first spelling is
            // kept. b.NVC is accepted despite its upper-case extension, while the mp4 path and
            // null are dropped.
            Assert.Equal(new[] { "/p/a.nvc", "/p/b.NVC" }, Paths);
        }

        [Fact]
        public void ListSurvivesSaveAndLoadUpToTheMaximum()
        {
            foreach (var name in new[] { "1", "2", "3", "4" })
            {
                _manager.Add("/p/" + name + ".nvc");
            }
            // Only the in-memory list is cleared, so Load must restore what Add stored, and only
            // the newest three of the four paths survive.
            _manager.Projects.Clear();

            Assert.True(_manager.Load());
            Assert.Equal(new[] { "/p/4.nvc", "/p/3.nvc", "/p/2.nvc" }, Paths);
        }

        [Fact]
        public void RemoveCommandDropsTheEntry()
        {
            _manager.Add("/p/a.nvc");
            _manager.Add("/p/b.nvc");

            ((RecentProject)_manager.Projects[1]).RemoveRecentProjectCommand.Execute(null);

            Assert.Equal(new[] { "/p/b.nvc" }, Paths);
        }

        [Fact]
        public void OpeningAnExistingProjectMovesItUpAndMakesItTheAutoLoadProject()
        {
            string first = ProjectFile("first.nvc");
            _manager.Add(first);
            _manager.Add(ProjectFile("second.nvc"));

            ((RecentProject)_manager.Projects[1]).OpenRecentProjectCommand.Execute(null);

            Assert.Equal(first, Paths[0]);
            Assert.Equal(first, AppSolution.Configuration.Projects.AutoLoadProject);
            // Reloading the file shows that the auto-load project was saved, not only set in
            // memory.
            Assert.Equal(first, Configuration.Load().Projects.AutoLoadProject);
        }

        [Fact]
        public void OpeningAProjectWhoseFileIsGoneRemovesIt()
        {
            string gone = ProjectFile("gone.nvc");
            _manager.Add(gone);
            _manager.Add(ProjectFile("kept.nvc"));
            File.Delete(gone);

            // Index 1 is gone.nvc, whose file has been deleted, so opening it removes the entry.
            _manager.OpenProject(_manager.Projects[1]);

            Assert.DoesNotContain(gone, Paths);
            Assert.Single(Paths);
        }
    }
}
