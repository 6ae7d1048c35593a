/*
 * Round-trips the settings through the file at Configuration.FilePath: saved values are read back
 * by Load, a missing or unreadable file gives usable defaults, and recording an auto-saved project
 * stores it in that same file.
 */
using System.IO;
using SelleVan.Common;
using Xunit;

namespace SelleVan.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void SavedValuesAreReadBack()
        {
            var configuration = new Configuration();
            configuration.Projects.AutoSaveInterval = 7;
            configuration.MainWindow.StarupRect = new System.Windows.Rect(1, 2, 800, 600);
            configuration.DropZone.DropZoneProjectType = DropZoneProjectType.AuthoringProject;
            // Save writes the shared file that every later Load in these tests reads.
            configuration.Save();

            var read = Configuration.Load();

            Assert.Equal(7, read.Projects.AutoSaveInterval);
            Assert.Equal(new System.Windows.Rect(1, 2, 800, 600), read.MainWindow.StarupRect);
            Assert.Equal(DropZoneProjectType.AuthoringProject, read.DropZone.DropZoneProjectType);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not a configuration")]
        public void MissingOrUnreadableFileGivesWorkingDefaults(string content)
        {
            // Deleting first turns the null case into a missing file and the text case into a file
            // that replaces whatever an earlier test saved.
            File.Delete(Configuration.FilePath);
            if (content != null)
            {
                File.WriteAllText(Configuration.FilePath, content);
            }

            var configuration = Configuration.Load();

            Assert.True(configuration.Projects.IsExitNormally);
            Assert.True(configuration.Projects.AutoSaveInterval > 0);
            Assert.True(configuration.Projects.MaxProjectsCount > 0);
            Assert.True(configuration.MainWindow.StarupRect.Width > 0);
            // The defaults must be usable as they are: a positive interval, count and window
            // width, and no drop-zone project type chosen.
            Assert.Equal(DropZoneProjectType.Unset, configuration.DropZone.DropZoneProjectType);
        }

        [Fact]
        public void AutoSavedProjectIsRememberedWithItsDocument()
        {
            // NewProjectSaved takes the document path first and the auto-save path second, and the
            // Load below shows that both were written without a separate Save.
            new ProjectAutoSaver().NewProjectSaved("/p/movie.nvc", "/auto/movie.nvc");

            var read = Configuration.Load();

            Assert.Equal("/p/movie.nvc", read.Projects.DocPathNameForAutoSave);
            Assert.Equal("/auto/movie.nvc", read.Projects.LastAutoSavedProject);
        }
    }
}
