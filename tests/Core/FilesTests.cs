/*
 * Tests for path handling and file locations, run over a real temporary folder. The constructor
 * lays out a small site tree that every test reads: web.config, a.config and b.txt under
 * App_Config\Include, and c.dll under bin. Dispose deletes the whole folder. The PathHelper cases
 * check absolute versus relative detection and joins relative to a root. The location tests use
 * FileLocationFactory to list, read and write files relative to the root, and
 * LocationContainerBuilder to assemble website and data locations from an instance configuration.
 */
namespace Sitecore.ExpressMigration.Tests.Core
{
  using System;
  using System.IO;
  using System.IO.Abstractions;
  using System.Linq;
  using System.Xml;
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Files.Filters;
  using Sitecore.ExpressMigration.Core.Hashing;
  using Xunit;

  public class FilesTests : IDisposable
  {
    /// <summary>
    /// Expected paths are built with the platform separator, because the helpers return that
    /// separator whatever slashes they were given.
    /// </summary>
    private static readonly char S = Path.DirectorySeparatorChar;

    /// <summary>
    /// A unique folder per test instance keeps repeated or parallel runs from touching each other's
    /// files.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "files-" + Guid.NewGuid().ToString("N"));

    private readonly PathHelper pathHelper = new PathHelper();

    public FilesTests()
    {
      Directory.CreateDirectory(Path.Combine(this.root, "App_Config", "Include"));
      Directory.CreateDirectory(Path.Combine(this.root, "bin"));
      File.WriteAllText(Path.Combine(this.root, "web.config"), "<configuration/>");
      File.WriteAllText(Path.Combine(this.root, "App_Config", "Include", "a.config"), "<a/>");
      File.WriteAllText(Path.Combine(this.root, "App_Config", "Include", "b.txt"), "b");
      File.WriteAllText(Path.Combine(this.root, "bin", "c.dll"), "c");
    }

    public void Dispose()
    {
      Directory.Delete(this.root, true);
    }

    /// <summary>
    /// A drive path and a UNC share path count as absolute. A path with only a leading backslash
    /// and a plain relative path do not.
    /// </summary>
    [Theory]
    [InlineData(@"C:\site", true)]
    [InlineData(@"\\server\share\site", true)]
    [InlineData(@"\data\forms.db", false)]
    [InlineData(@"App_Config\Include", false)]
    public void PathHelperTellsAbsoluteFromRelativePaths(string path, bool expected)
    {
      Assert.Equal(expected, this.pathHelper.IsAbsolutePath(path));
    }

    [Fact]
    public void PathHelperResolvesAndRelatesPathsUnderRoot()
    {
      // A trailing separator on the root and a leading separator with mixed slashes on the
      // relative part collapse into one normalised path. A second argument that is already
      // absolute comes back unchanged.
      Assert.Equal($"C:{S}site{S}upload{S}a.png", this.pathHelper.EnsureAbsoluteFilePath(@"C:\site\", @"\upload/a.png"));
      Assert.Equal(@"D:\other\a.png", this.pathHelper.EnsureAbsoluteFilePath(@"C:\site", @"D:\other\a.png"));
      // The root comparison ignores case and slash style, so "c:/site/media" lies under "C:\Site".
      // Relating the root to itself gives an empty relative directory.
      Assert.Equal($"media{S}a.png", this.pathHelper.GetRelativeFilePath(@"C:\Site", @"c:/site/media/a.png"));
      Assert.Equal(string.Empty, this.pathHelper.GetRelativeDirectoryPath(@"C:\site", @"C:\site\"));
      Assert.Equal($"b{S}c.txt", this.pathHelper.JoinFilePath(string.Empty, @"\b\c.txt"));
      Assert.True(this.pathHelper.IsNestedDirectoryPath(@"C:\site", @"C:\SITE\App_Data"));
      // "C:\site2" starts with the text "C:\site" but is not nested in it, and relating a file
      // under it throws.
      Assert.False(this.pathHelper.IsNestedDirectoryPath(@"C:\site", @"C:\site2"));
      Assert.Throws<ArgumentException>(() => this.pathHelper.GetRelativeFilePath(@"C:\site", @"C:\site2\a.txt"));
    }

    [Fact]
    public void LocalLocationProviderListsReadsAndWritesFilesRelativeToRoot()
    {
      var filter = new FileFilter();
      // Ignoring bin means c.dll must not appear in any of the listings below.
      filter.IgnoreDirectory(Path.Combine(this.root, "bin"));
      var location = new FileLocationFactory(new Md5HashEngine()).GetLocationProvider("website", this.root, filter);

      // The write creates the missing App_Data\new folders. GetFileSize later checks the two bytes
      // written here.
      location.WriteFile(@"App_Data\new\d.txt", new MemoryStream(new byte[] { 1, 2 }));

      Assert.True(location.DirectoryExists(@"App_Config\Include"));
      Assert.Equal(new[] { $"App_Config{S}Include{S}a.config" }, location.GetFiles(@"App_Config\Include", "*.config"));
      // Only the root's immediate children are listed, and bin is left out because the filter
      // ignores it.
      Assert.Equal(new[] { "App_Config", "App_Data" }, location.GetDirectories(string.Empty).OrderBy(d => d));
      Assert.Equal(
        new[] { $"App_Config{S}Include{S}a.config", $"App_Config{S}Include{S}b.txt", $"App_Data{S}new{S}d.txt", "web.config" },
        location.GetFilePaths().OrderBy(p => p, StringComparer.Ordinal));
      Assert.Equal(2, location.GetFileSize(@"App_Data\new\d.txt"));
      using (var reader = new StreamReader(location.OpenFileRead(@"App_Config\Include\a.config")))
      {
        Assert.Equal("<a/>", reader.ReadToEnd());
      }
    }

    [Fact]
    public void LocationContainerHoldsWebsiteAndDataFolderLocations()
    {
      var factory = new FileLocationFactory(new Md5HashEngine(), new FileSystem(), this.pathHelper);
      var configuration = factory.GetLocationProvider("config", this.root, factory.GetConfigFileFilter(this.root));
      var builder = new LocationContainerBuilder();

      // The data location's path comes from the "DataFolder" setting; the relative "App_Data" is
      // resolved against the root.
      var providers = builder.GetLocationProviders<ILocationProvider>(this.root, new DataFolderConfiguration("App_Data"), factory.GetLocationProvider);
      var container = builder.BuildLocationContainer(providers, configuration);

      Assert.Equal("website", container.Default.Key);
      // The location key lookup ignores case, so "DATA" finds the data folder provider.
      Assert.Equal(Path.Combine(this.root, "App_Data"), container.GetLocation("DATA").RootFolder);
      Assert.Same(configuration, container.Configuration);
      // No media location was built, so asking for it throws instead of returning null.
      Assert.Throws<InvalidOperationException>(() => container.GetLocation("media"));
    }

    /// <summary>
    /// Answers only the "DataFolder" setting. Any other setting returns null, and the XML members
    /// throw NotSupportedException.
    /// </summary>
    private class DataFolderConfiguration : IInstanceConfiguration
    {
      private readonly string dataFolder;

      public DataFolderConfiguration(string dataFolder)
      {
        this.dataFolder = dataFolder;
      }

      public XmlNode GetConfigNode(string xpath, bool assert) => throw new NotSupportedException();

      public XmlNodeList GetConfigNodes(string xpath) => throw new NotSupportedException();

      public XmlElement GetConfiguration() => throw new NotSupportedException();

      public string GetSetting(string setting, bool assert) => setting == "DataFolder" ? this.dataFolder : null;
    }
  }
}
