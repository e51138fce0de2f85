/*
 * Checks the start job against the shipped configuration. Each fact copies the program folder into
 * a temporary location, builds the factory and, through Start, sets the shared service locator.
 * The facts then check that the locator's services exist and that every configured pipeline can be
 * created unless WPF assemblies fail to load. They also check that the shared objects named by
 * path can be created, that App.config's type names resolve as .NET reads the file, and that the
 * versions service lists versions in the configured order. CorePipelineNames drives
 * PipelineRunners through a recording service to learn which pipelines the core code runs, so a
 * runner naming an absent pipeline fails the first fact.
 */
namespace Sitecore.ExpressMigration.Tests.Start
{
  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Xml.Linq;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
  using Xunit;

  /// <summary>
  /// The job "start": the program's object graph from the shipped App.config.
  /// </summary>
  [Collection(ServiceLocatorCollection.Name)]
  public class StartTests
  {
    /// <summary>
    /// IsWpfMissing treats a load failure as missing WPF when its message contains any of these
    /// assembly names as a substring.
    /// </summary>
    private static readonly string[] WpfAssemblies = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml" };

    [Fact]
    public void Start_SetsTheServiceLocatorAndEveryPipelineCanBeCreated()
    {
      using (var program = new ProgramFolder())
      {
        var factory = program.Start();

        Assert.NotNull(ServiceLocator.Logger);
        Assert.NotNull(ServiceLocator.MigrationStorage.GetOrCreateMigration());
        Assert.NotNull(ServiceLocator.ItemOperationsStorage);
        Assert.NotNull(ServiceLocator.FileOperationsStorage);
        Assert.NotNull(ServiceLocator.PipelineService);

        // Creating a pipeline creates its processors: a wrong type name, parameter or member fails here. Pipelines
        // holding WPF types are left to Windows.
        var pipelinesFactory = new ConfigurationBasedPipelinesFactory(factory);
        var created = new List<string>();
        // Pipelines sit two levels under the pipelines element, group elements and then pipeline
        // elements, so each pipeline's parent local name is its group.
        foreach (var pipeline in factory.Configuration.Element("pipelines").Elements().SelectMany(group => group.Elements()))
        {
          var group = pipeline.Parent.Name.LocalName;
          var name = pipeline.Name.LocalName;
          // NeedsWpf returns true only when creation fails for want of WPF; any other exception
          // propagates and fails the test, and skipped pipelines are left out of created.
          if (!NeedsWpf(pipeline, () => pipelinesFactory.CreatePipeline(group, name)))
          {
            created.Add(group + "." + name);
          }
        }

        // Except leaves the core pipeline names that were never created, so an empty result means
        // every pipeline the core runners use was built; repeated names count once.
        Assert.Empty(CorePipelineNames().Except(created));
      }
    }

    [Fact]
    public void SharedObjectsForTheWizardAndPlugins_AreCreated()
    {
      using (var program = new ProgramFolder())
      {
        var factory = program.Start();

        foreach (var path in new[] { "pluginManager", "volatileItemInspector", "instances/versionsService", "instances/configurationBuilder", "dataProviders/dataProviderFactory", "files/fileLocationFactory", "files/locationContainerBuilder", "itemInfo/itemInfoProviderFactory", "migration/metadataSource", "migration/managerFactory", "configurationDifference/resolverFactory", "configurationDifference/contentInjector" })
        {
          // Each path is created through the factory; a null result or a thrown exception fails
          // the test.
          Assert.NotNull(factory.CreateObject<object>(path));
        }
      }
    }

    [Fact]
    public void AppConfig_AsTheProgramReadsItThroughDotNet()
    {
      using (var program = new ProgramFolder())
      {
        var configuration = ConfigurationManager.OpenMappedExeConfiguration(
          new ExeConfigurationFileMap { ExeConfigFilename = program.ConfigFilePath },
          ConfigurationUserLevel.None);

        // throwOnError makes a wrong type name throw instead of returning null, so the following
        // assert only sees a resolved type.
        var builderType = Type.GetType(configuration.AppSettings.Settings["FactoryBuilderType"].Value, throwOnError: true);
        Assert.IsAssignableFrom<IFactoryBuilder>(Activator.CreateInstance(builderType));

        // The section handlers and the log appender are named by type; the program's localization service too,
        // though it can't be created here.
        var document = XDocument.Load(program.ConfigFilePath);
        // Collects the section handler types, every type attribute under log4net with nodes
        // lacking one dropped by the null filter, and the localization service type, which is only
        // resolved here and never instantiated.
        var typeNames = document.Root.Element("configSections").Elements("section").Select(section => section.Attribute("type").Value)
          .Concat(document.Root.Element("log4net").Descendants().Select(node => node.Attribute("type")?.Value).Where(type => type != null))
          .Append(document.Root.Element("sitecore").Element("serviceLocator").Element("LocalizationService").Attribute("type").Value);
        foreach (var typeName in typeNames)
        {
          Assert.NotNull(Type.GetType(typeName, throwOnError: true));
        }
      }
    }

    [Fact]
    public void VersionsService_OffersInstanceVersionsInTheConfiguredOrder()
    {
      using (var program = new ProgramFolder())
      {
        var service = program.Start().CreateObject<IInstanceVersionsService>("instances/versionsService");

        // The wizard stores a chosen version only if it is an InstanceVersion.
        var sourceVersions = service.GetSupportedSourceVersions().ToList();
        Assert.All(sourceVersions, version => Assert.IsType<InstanceVersion>(version));
        // The cast relies on the previous assert having shown each item to be an InstanceVersion;
        // the persistent keys must appear in exactly this order.
        Assert.Equal(new[] { "6.6 rev. 0", "7.0 rev. 0", "7.1 rev. 0", "7.2 rev. 0", "7.5 rev. 0", "8.0 rev. 0", "8.1 rev. 0" }, sourceVersions.Cast<InstanceVersion>().Select(version => version.GetPersistentKey()));
        Assert.Equal(new[] { "8.2 rev. 160729" }, service.GetSupportedTargetVersions().Select(version => version.ToString()));
      }
    }

    /// <summary>
    /// The names the core runners run, read from PipelineRunners itself.
    /// </summary>
    private static IEnumerable<string> CorePipelineNames()
    {
      var recorder = new RecordingPipelineService();
      // Held as object because the group properties of PipelineRunners.CorePipelines are read by
      // reflection from it; every run call only records its name.
      object pipelines = recorder.RunPipeline();
      foreach (var group in typeof(PipelineRunners.CorePipelines).GetProperties())
      {
        var groupPipelines = group.GetValue(pipelines);
        // DeclaredOnly keeps inherited members such as ToString out of the loop, so only the
        // group's own runner methods are invoked.
        foreach (var method in group.PropertyType.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
          // A generic runner is closed over object so it can be invoked; each runner is called
          // with one null argument, which the recorder never reads, so a runner taking another
          // number of parameters would make Invoke throw.
          var runner = method.IsGenericMethodDefinition ? method.MakeGenericMethod(typeof(object)) : method;
          runner.Invoke(groupPipelines, new object[] { null });
        }
      }

      // Guards against the Except check in the first fact passing with nothing to compare when
      // reflection finds no runners.
      Assert.NotEmpty(recorder.Names);
      return recorder.Names;
    }

    /// <summary>
    /// Loads the pipeline's types and creates it; false when that works, true when it fails for want of WPF.
    /// Any other failure is thrown.
    /// </summary>
    private static bool NeedsWpf(XElement pipeline, Action create)
    {
      try
      {
        // Every type attribute on the pipeline element and its descendants is resolved with
        // throwOnError, so an unresolvable name throws before creation is even tried.
        foreach (var type in pipeline.DescendantsAndSelf().Select(node => node.Attribute("type")?.Value).Where(type => type != null))
        {
          Type.GetType(type, throwOnError: true);
        }

        create();
        return false;
      }
      catch (Exception exception) when (IsWpfMissing(exception))
      {
        return true;
      }
    }

    private static bool IsWpfMissing(Exception exception)
    {
      // Walks the whole inner-exception chain, because a load failure can arrive wrapped in other
      // exceptions.
      for (var inner = exception; inner != null; inner = inner.InnerException)
      {
        // Only file-load and type-load failures count, and only when their message names a WPF
        // assembly; a missing non-WPF assembly returns false and lets the failure propagate.
        if ((inner is FileNotFoundException || inner is FileLoadException || inner is TypeLoadException) &&
            WpfAssemblies.Any(assembly => inner.Message.Contains(assembly)))
        {
          return true;
        }
      }

      return false;
    }
  }
}
