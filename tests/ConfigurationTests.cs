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
            var configuration = Configuration.Load();
            configuration.Projects.AutoSaveInterval = 7;
            configuration.Save();
            Assert.Equal(7, Configuration.Load().Projects.AutoSaveInterval);
        }
    }
}
