/*
 * Checks that the configuration-files migration takes the target's role-specific nodes from a
 * per-version XPaths file instead of analysing the target, and that the processor building the
 * discoverer leaves it unset when there is no file and keeps any discoverer already set. Each test
 * starts a fresh program folder and builds arguments through CreateArgs with an empty
 * configuration set. The file path is derived from TargetVersion, so the file written is the one
 * looked up for the arguments' target version. The private Status writer records whether analysing
 * was started. Dispose removes the file, because it sits in the shared base directory.
 */
namespace Sitecore.ExpressMigration.Tests.Metadata
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Xml;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;
  using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories;
  using Sitecore.ExpressMigration.Core.Migration.Status;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration;
  using Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles;
  using Sitecore.ExpressMigration.Metadata.Domain;
  using Sitecore.ExpressMigration.Metadata.Domain.Pipelines.Migration.MigrateConfiguration.MigrateConfigurationFiles;
  using Sitecore.ExpressMigration.Tests.Start;
  using Xunit;

  /// <summary>
  /// The job "faster configuration migration": metadata/config/rule specific xpaths - {target version}.txt in the
  /// program folder names the target's role-specific nodes, one XPath a line, in place of the analysis of the target.
  /// </summary>
  [Collection(ServiceLocatorCollection.Name)]
  public class RuleSpecificXPathsTests : IDisposable
  {
    /// <summary>
    /// Used both in the XPaths file name and as the target version in CreateArgs; the two must
    /// agree for the file to be found.
    /// </summary>
    private const string TargetVersion = "8.2 rev. 160729";

    /// <summary>
    /// Lives under the process's base directory, not a per-test folder, so every test in the class
    /// shares this one path.
    /// </summary>
    private static readonly string XPathsFile = Path.Combine(
      AppDomain.CurrentDomain.BaseDirectory,
      FileNames.Metadata,
      FileNames.ConfigAnalyzingFolder,
      string.Format(FileNames.RuleSpecificXpathsTemplate, TargetVersion));

    private readonly ProgramFolder program = new ProgramFolder();

    /// <summary>
    /// The folder name is "metadata-target"; InstanceFolder names its databases after it.
    /// </summary>
    private readonly InstanceFolder target = new InstanceFolder("metadata-target");

    public void Dispose()
    {
      // Deleted first, so a file written by one test cannot feed the next test's migration.
      File.Delete(XPathsFile);
      this.program.Dispose();
      this.target.Dispose();
    }

    [Fact]
    public void MigrateConfigurationFiles_TakesTheRuleSpecificNodesFromTheXPathsFile()
    {
      // The metadata folder may not exist in the build output, so it is created before writing.
      Directory.CreateDirectory(Path.GetDirectoryName(XPathsFile));
      // One absolute XPath picks only the setting named Role; "//processor" picks every processor
      // element.
      File.WriteAllLines(XPathsFile, new[] { "/configuration/sitecore/settings/setting[@name='Role']", "//processor" });
      var factory = this.program.Start();
      var args = this.CreateArgs(factory);

      // The configuration set is empty, so there is nothing to migrate, but the run still sets
      // args.RuleSpecificNodeDiscoverer.
      PipelineRunners.RunPipeline(ServiceLocator.PipelineService).MigrationConfiguration.RunConfigurationFilesMigration(args);

      // The target was not analysed.
      Assert.False(((Status)args.StatusWriter).AnalyzingStarted);
      // A fresh document with one matching setting, one non-matching setting and one processor;
      // the discoverer is applied to it directly.
      var document = new XmlDocument();
      document.LoadXml("<configuration><sitecore><settings><setting name=\"Role\" /><setting name=\"Other\" /></settings><pipelines><processor /></pipelines></sitecore></configuration>");
      args.RuleSpecificNodeDiscoverer.HighlightRuleSpecificNodes(document);
      // A matched node gets a comment inserted just before it, and the comment's text carries the
      // hint.
      Assert.Contains(RuleSpecificNodeDiscoverer.RoleSpecificElementHint, document.SelectSingleNode("//setting[@name='Role']").PreviousSibling.Value);
      // The previous sibling of "Other" is still the Role setting element, so nothing was inserted
      // before a node the file does not name.
      Assert.Equal(XmlNodeType.Element, document.SelectSingleNode("//setting[@name='Other']").PreviousSibling.NodeType);
      Assert.Equal(XmlNodeType.Comment, document.SelectSingleNode("//processor").PreviousSibling.NodeType);
    }

    /// <summary>
    /// Without the file the processor leaves the discoverer null, and with the file present it does
    /// not replace one that is already set.
    /// </summary>
    [Fact]
    public void BuildMetadataBasedRuleSpecificNodeDiscoverer_LeavesTheDiscovererToTheCoreWithoutAFileAndKeepsOneSet()
    {
      var factory = this.program.Start();
      // The injector comes from the factory's configurationDifference/contentInjector entry, as
      // the program would build it.
      var processor = new BuildMetadataBasedRuleSpecificNodeDiscoverer(factory.CreateObject<IXmlCommentInjector>("configurationDifference/contentInjector"));
      var args = this.CreateArgs(factory);

      processor.Process(args);
      Assert.Null(args.RuleSpecificNodeDiscoverer);

      Directory.CreateDirectory(Path.GetDirectoryName(XPathsFile));
      File.WriteAllLines(XPathsFile, new[] { "//processor" });
      // An empty XPath list and a separate injector make this discoverer distinct, so the identity
      // check below shows it was kept rather than rebuilt from the file.
      var discoverer = new RuleSpecificNodeDiscoverer(new string[0], new XmlContentInjector("x"));
      args.RuleSpecificNodeDiscoverer = discoverer;
      processor.Process(args);
      Assert.Same(discoverer, args.RuleSpecificNodeDiscoverer);
    }

    /// <summary>
    /// A configuration set with no files to migrate, into the target's folder.
    /// </summary>
    private MigrateConfigurationFilesArgs CreateArgs(IFactory factory)
    {
      // Both difference resolvers come from this one resolver factory.
      var resolvers = factory.CreateObject<IConfigurationDifferenceResolverFactory>("configurationDifference/resolverFactory");
      // Three empty lists mean no files to migrate. Source is 8.1 rev. 0, the config location is
      // in the target folder, and a new Status per call starts with AnalyzingStarted false.
      return new MigrateConfigurationFilesArgs(
        new ConfigurationSetMatch(new List<IConfigurationFilesContainer>(), new List<IConfigurationFilesContainer>(), new List<ISingleConfigurationFileContainer>()),
        resolvers.CreateDifferenceResolver(),
        resolvers.CreateDifferenceResolver(),
        factory.CreateObject<IFileLocationFactory>("files/fileLocationFactory").GetLocationProvider("config", this.target.Folder),
        SitecoreVersion.Parse("8.1 rev. 0"),
        SitecoreVersion.Parse(TargetVersion),
        new Status());
    }

    /// <summary>
    /// Discards every call except SetAnalyzingStarted, which is the only one the tests check.
    /// </summary>
    private class Status : IMigrationStatusWriter
    {
      public bool AnalyzingStarted { get; private set; }

      public void AddMessage(string message)
      {
      }

      public void IncreaseFailedUnitCount(uint value, Exception exception)
      {
      }

      public void IncreaseProcessedUnitCount(uint value)
      {
      }

      public void SetDisabled()
      {
      }

      public void SetSkipped(string explanation)
      {
      }

      public void SetTotalToProcessUnitCount(ulong value)
      {
      }

      public void SetTotalUnitCount(ulong value)
      {
      }

      public void IncreaseAnalyzedCount(uint value)
      {
      }

      public void SetAnalyzingFinished()
      {
      }

      public void SetAnalyzingStarted()
      {
        this.AnalyzingStarted = true;
      }
    }
  }
}
