/*
 * Tests how the wizard starts from configuration. One test builds a WizardCore from an inline
 * section through SitecoreLikeFactory and runs InitializeWizard. The others start from a
 * ProgramFolder whose App.config merges the shipped Wizard.config, and check that its types
 * resolve, its params merge without collapsing, every UI pipeline the steps run can be created in
 * the right sync or async form, and every step group has a title. The class is in
 * ServiceLocatorCollection, so xUnit runs its tests one at a time with the other classes of that
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using Sitecore.ExpressMigration.Core.Configuration.Factory;
using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Pipelines;
using Sitecore.ExpressMigration.Pipelines.InitializeMainWindow;
using Sitecore.ExpressMigration.Tests.Start;
using Sitecore.ExpressMigration.Wizard;
using Xunit;

namespace Sitecore.ExpressMigration.Tests.Wizard
{
  /// <summary>
  /// The wizard as the initialize.mainWindow pipeline creates it from the configuration, and the shipped
  /// App_Config/Include/Wizard.config on App.config. The steps, the views and the main window need WPF, so they are
  /// not created here.
  /// </summary>
  [Collection(ServiceLocatorCollection.Name)]
  public class WizardStartTests
  {
    /// <summary>
    /// Both entries are singleInstance, so the factory returns the same WizardCore and Finalizer on
    /// every request; the test can read the wizard's state and the finalizer's count after
    /// initialization only because of this. The enumerableType param has no steps configured, so
    /// the wizard gets an empty list.
    /// </summary>
    private const string Section = @"<sitecore>
  <wizard>
    <core type=""Sitecore.ExpressMigration.Wizard.WizardCore, Sitecore.ExpressMigration"" singleInstance=""true"">
      <param enumerableType=""Sitecore.ExpressMigration.Wizard.IWizardStep, Sitecore.ExpressMigration"" />
      <param type=""Sitecore.ExpressMigration.Tests.Wizard.WizardFakes+Interaction, Sitecore.ExpressMigration.Tests"" />
      <param ref=""wizard/finalizer"" />
      <param type=""Sitecore.ExpressMigration.Tests.Start.KeyLocalizationService, Sitecore.ExpressMigration.Tests"" />
      <param type=""Sitecore.ExpressMigration.Tests.Wizard.WizardFakes+Logger, Sitecore.ExpressMigration.Tests"" />
    </core>
    <finalizer type=""Sitecore.ExpressMigration.Tests.Wizard.WizardFakes+Finalizer, Sitecore.ExpressMigration.Tests"" singleInstance=""true"" />
  </wizard>
</sitecore>";

    /// <summary>
    /// With no steps the wizard is at its final step, so initializing it moves forward from there
    /// and finalizes it.
    /// </summary>
    [Fact]
    public async Task InitializeWizard_InitializesTheConfiguredWizard()
    {
      var factory = new SitecoreLikeFactory(XDocument.Parse(Section), new FixedFactoryExtender());

      // Null arguments are enough here, because the processor is given the factory and the path
      // wizard/core to get its wizard.
      await new InitializeWizard(factory, "wizard/core").ProcessAsync(null);

      // Because the core is singleInstance, this returns the instance that InitializeWizard
      // initialized, not a new one.
      var wizard = factory.CreateObject<IWizardCore>("wizard/core");
      Assert.Equal(MoveAvailability.Invalid, wizard.NextStepAvailabilityMut.Value);
      Assert.Equal(MoveAvailability.Invalid, wizard.PreviousStepAvailabilityMut.Value);
      // The count comes from the same singleton Finalizer that the core received through the ref
      // param.
      Assert.Equal(1, factory.CreateObject<WizardFakes.Finalizer>("wizard/finalizer").Finalizations);
    }

    [Fact]
    public void Include_MergesIntoAppConfig_EveryTypeResolves()
    {
      using (var program = new ProgramFolder())
      {
        var configuration = program.BuildFactory().Configuration;
        // The file is read from the test's output folder, where the include files sit under
        // ProgramFolder.IncludeFolder.
        var include = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProgramFolder.IncludeFolder, "Wizard.config"));

        // A type whose base class is WPF's is found, then fails to load for want of WPF; a missing type is not found.
        foreach (var typeName in include.Descendants().Select(node => node.Attribute("type") ?? node.Attribute("enumerableType")).Where(a => a != null))
        {
          // The split is at the first comma only: the part before it is the type name and the rest
          // is the assembly name, so "A.B, Asm" gives "A.B" and "Asm".
          var parts = typeName.Value.Split(new[] { ',' }, 2);
          try
          {
            // throwOnError makes a missing type throw instead of returning null, which fails the
            // test.
            Assert.NotNull(Assembly.Load(parts[1].Trim()).GetType(parts[0].Trim(), throwOnError: true));
          }
          catch (FileNotFoundException exception) when (exception.Message.Contains("PresentationFramework"))
          {
          }
        }

        // Include files match an element without attributes by its name alone: no param may merge into another.
        var merged = new[] { "wizard", "pipelines/initialize/mainWindow", "pipelines/wizardSteps" }.SelectMany(path => configuration.XPathSelectElement(path).Descendants("param"));
        Assert.Equal(include.Descendants("param").Count(), merged.Count());
        // These counts pin the shape of the merged configuration, so adding or removing a wizard
        // param or a mainWindow processor in Wizard.config means changing them.
        Assert.Equal(9, configuration.XPathSelectElements("wizard/core/param/*").Count());
        Assert.Equal(2, configuration.XPathSelectElements("pipelines/initialize/mainWindow/processor").Count());
        Assert.Equal(
          "Sitecore.ExpressMigration.Metadata.UI.EnableMetadataSupport, Sitecore.ExpressMigration.Metadata",
          configuration.XPathSelectElement("pipelines/wizardSteps/createInstanceParameters/processor").Attribute("type").Value);
      }
    }

    [Fact]
    public void Include_CreatesEveryUIPipelineTheStepsRun_NoneRunSynchronouslyHasAnAsyncProcessor()
    {
      using (var program = new ProgramFolder())
      {
        var pipelineService = new CreatingPipelineService(new ConfigurationBasedPipelinesFactory(program.Start()));
        var pipelines = pipelineService.RunUIPipeline().WizardStep;
        // DeclaredOnly leaves out inherited methods, such as those of object, so only the runners
        // that the WizardStep type itself declares are invoked.
        foreach (var runner in pipelines.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
          // Each runner is called with one null argument, so every such method must take exactly
          // one parameter or Invoke throws.
          runner.Invoke(pipelines, new object[] { null });
        }

        // This counts the pipelines created across all runners, through both Run and RunAsync.
        Assert.Equal(7, pipelineService.Created);
      }
    }

    [Fact]
    public void Include_EveryStepsGroupHasATitle()
    {
      using (var program = new ProgramFolder())
      {
        var factory = program.Start();
        var groups = factory.CreateObject<IWizardGroupManager>("wizard/groupManager");

        // The first param of each step under wizard/core is taken as its group key. Distinct keeps
        // one key per group, and the assertion below compares the keys in order.
        var groupKeys = factory.Configuration.XPathSelectElements("wizard/core/param/*/param[1]").Select(key => key.Value).Distinct().ToList();

        Assert.Equal(new[] { "start", "selection", "migration", "summary" }, groupKeys);
        // Every group title must start with this prefix.
        Assert.All(groupKeys, key => Assert.StartsWith("Wizard_Groups_", groups.GetTitleByKey(key)));
      }
    }

    /// <summary>
    /// Creates each pipeline it is asked to run, and runs nothing.
    /// </summary>
    private class CreatingPipelineService : IPipelineService
    {
      private readonly IPipelinesFactory pipelinesFactory;

      public CreatingPipelineService(IPipelinesFactory pipelinesFactory)
      {
        this.pipelinesFactory = pipelinesFactory;
      }

      public int Created { get; private set; }

      public void Run<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs
      {
        // A pipeline that is run synchronously must not be async; the assertion message names the
        // failing group and pipeline.
        Assert.False(this.pipelinesFactory.CreatePipeline(pipelineGroup, pipelineName).IsAsync, pipelineGroup + "." + pipelineName);
        this.Created++;
      }

      public Task RunAsync<T>(string pipelineGroup, string pipelineName, T args) where T : PipelineArgs
      {
        // The pipeline is created but neither checked for asynchrony nor run, and an already
        // completed task is returned.
        this.pipelinesFactory.CreatePipeline(pipelineGroup, pipelineName);
        this.Created++;
        return Task.FromResult(0);
      }
    }
  }
}
