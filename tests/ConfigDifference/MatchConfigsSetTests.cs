/*
 * Tests how MatchConfigsSet pairs the source and comparison instances' configuration files and
 * names an output file for each pair. InstanceSets answers the pipeline call for each location
 * with a prepared set, so no file is read. Each file's content records its own key in a file
 * attribute, and Describe reads it back to show which two files were paired. Patch files pair by
 * equal key, while diff files also pair when only one side has a disabled extension. A source file
 * with no counterpart becomes an added file.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigDifference
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Xml;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Files.Filters;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration;
  using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveConfigSetMatch;
  using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
  using Xunit;

  public class MatchConfigsSetTests
  {
    [Fact]
    public void PairsFilesWithTheirDisabledVariantsAndNamesTargetsByPattern()
    {
      var source = new Location();
      var comparison = new Location();
      // Location does not override Equals, so the two instances are separate dictionary keys even
      // though both report the same Key.
      var sets = new InstanceSets
      {
        [source] = Set(new[] { "App_Config/Include/p.config" }, new[] { "App_Config/a.config", "App_Config/b.config.disabled", "App_Config/new.config" }),
        [comparison] = Set(new[] { "App_Config/Include/p.config" }, new[] { "App_Config/a.config.disabled", "App_Config/b.config" })
      };
      // Each pattern's {fileName} takes the file name without its extension, and the result goes
      // under Out. For example, a.config becomes Out/App_Config/a.diff.config. Listing "disabled"
      // lets b.config.disabled pair with b.config.
      var processor = new MatchConfigsSet("{fileName}.patch.config", "{fileName}.diff.config", "{fileName}.new.config", "Out", sets) { DisabledConfigExtensions = { "disabled" } };
      // The arguments take the comparison location first and the source second.
      var args = new ResolveConfigSetMatchArgs(comparison, source);

      processor.Process(args);

      // Describe prints the target path, then the source file's key, then the comparison file's
      // key.
      Assert.Equal(new[] { "Out/App_Config/Include/p.patch.config: App_Config/Include/p.config - App_Config/Include/p.config" }, args.PatchGeneratedFiles.Select(Describe));
      Assert.Equal(
        new[]
        {
          "Out/App_Config/a.diff.config: App_Config/a.config - App_Config/a.config.disabled",
          "Out/App_Config/b.diff.config: App_Config/b.config.disabled - App_Config/b.config"
        },
        args.DiffGeneratedFiles.Select(Describe));
      // new.config has no counterpart in the comparison set, so it is only listed as added, under
      // the new-file pattern.
      Assert.Equal(new[] { "Out/App_Config/new.new.config" }, args.AddedFiles.Select(f => f.KeyRelativeFileName));
    }

    private static string Describe(IConfigurationFilesContainer files)
    {
      return $"{files.TargetRelativeFilePath}: {files.SourceContent().DocumentElement.GetAttribute("file")} - {files.ComparisonContent().DocumentElement.GetAttribute("file")}";
    }

    private static InstanceConfigurationSet Set(string[] patchFiles, string[] diffFiles)
    {
      // The first list holds the patch files and the second the diff files.
      return new InstanceConfigurationSet(patchFiles.Select(ConfigFile).ToList(), diffFiles.Select(ConfigFile).ToList());
    }

    private static ISingleConfigurationFileContainer ConfigFile(string key)
    {
      var content = new XmlDocument();
      content.LoadXml($"<configuration file=\"{key}\" />");
      return new XmlElementBasedConfigurationFileContainer(key, content);
    }

    /// <summary>
    /// Stands in for the pipeline that resolves the configuration set of one instance.
    /// </summary>
    private class InstanceSets : Dictionary<IReadOnlyLocationProvider, InstanceConfigurationSet>, IPipelineService
    {
      /// <summary>
      /// Only ResolveInstanceConfigurationSetArgs is handled. Any other argument type fails the
      /// cast with InvalidCastException, and an unknown location throws KeyNotFoundException.
      /// </summary>
      public void Run<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs
      {
        // The cast goes through object because T is a generic type parameter.
        var resolveArgs = (ResolveInstanceConfigurationSetArgs)(object)args;
        resolveArgs.Result = this[resolveArgs.ConfigLocation];
      }

      /// <summary>
      /// Only the synchronous Run is supported, so a processor that calls RunAsync fails the test.
      /// </summary>
      public Task RunAsync<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs => throw new NotSupportedException();
    }

    /// <summary>
    /// The files are never read: the sets above stand for what the instances hold.
    /// </summary>
    private class Location : IReadOnlyLocationProvider
    {
      public IFileFilter Filter => throw new NotSupportedException();
      /// <summary>
      /// Key is the only member that returns a value. Every other member throws, so any attempt to
      /// read the disk fails the test.
      /// </summary>
      public string Key => "config";
      public string RootFolder => throw new NotSupportedException();
      public bool DirectoryExists(string relativePath) => throw new NotSupportedException();
      public bool FileExists(string relativePath) => throw new NotSupportedException();
      public IReadOnlyCollection<string> GetDirectories(string relativeDirPath) => throw new NotSupportedException();
      public string GetFileHash(string relativePath) => throw new NotSupportedException();
      public IEnumerable<string> GetFilePaths() => throw new NotSupportedException();
      public IEnumerable<string> GetFilePaths(string directory) => throw new NotSupportedException();
      public IReadOnlyCollection<string> GetFiles(string relativeDirPath, string searchPattern) => throw new NotSupportedException();
      public long GetFileSize(string relativePath) => throw new NotSupportedException();
      public Stream OpenFileRead(string relativePath) => throw new NotSupportedException();
    }
  }
}
