/*
 * Tests for the pipeline service built from XML configuration. CreateService builds a new factory
 * and service each time from an inline config holding three pipelines under the "test" group. The
 * processor classes below write what ran into TestArgs.Log and the instance that ran into
 * TestArgs.Instances. Each test asserts on order, abort handling, async execution or instance
 * reuse by reading those two lists.
 */
namespace Sitecore.ExpressMigration.Tests.Core
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using System.Xml.Linq;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility;
  using Sitecore.ExpressMigration.Core.Pipelines;
  using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
  using Xunit;

  public class PipelineEngineTests
  {
    /// <summary>
    /// Assembly suffix added to each type name so the factory can resolve the test processor
    /// classes from this assembly.
    /// </summary>
    private const string Asm = ", Sitecore.ExpressMigration.Tests";

    private static IPipelineService CreateService()
    {
      // "ordered" checks that mode="off" is skipped and that extra attributes reach the processor.
      // "aborted" places an aborting processor between recorders, with the last one marked
      // runIfAborted. "async" mixes an async and a sync processor. Each <param> becomes the
      // RecordingProcessor constructor's name.
      var xml = $@"<sitecore>
  <pipelines>
    <test>
      <ordered>
        <processor type=""{typeof(RecordingProcessor).FullName + Asm}""><param>a</param></processor>
        <processor type=""{typeof(RecordingProcessor).FullName + Asm}"" mode=""off""><param>off</param></processor>
        <processor type=""{typeof(RecordingProcessor).FullName + Asm}"" custom=""x""><param>b</param></processor>
      </ordered>
      <aborted>
        <processor type=""{typeof(RecordingProcessor).FullName + Asm}""><param>a</param></processor>
        <processor type=""{typeof(AbortingProcessor).FullName + Asm}""/>
        <processor type=""{typeof(RecordingProcessor).FullName + Asm}""><param>skipped</param></processor>
        <processor type=""{typeof(RecordingProcessor).FullName + Asm}"" runIfAborted=""true""><param>always</param></processor>
      </aborted>
      <async>
        <processor type=""{typeof(AsyncRecordingProcessor).FullName + Asm}""/>
        <processor type=""{typeof(RecordingProcessor).FullName + Asm}""><param>sync</param></processor>
      </async>
    </test>
  </pipelines>
</sitecore>";
      var factory = new SitecoreLikeFactory(XDocument.Parse(xml), new FixedFactoryExtender());
      return new PipelineService(new ConfigurationBasedPipelinesFactory(factory));
    }

    [Fact]
    public void RunsProcessorsInOrderByDottedNameAndSkipsModeOff()
    {
      var args = new TestArgs();

      CreateService().Run("test.ordered", args);

      // The processor's attributes reach it as parameters: "b" logs its custom="x".
      Assert.Equal(new[] { "a", "b=x" }, args.Log);
    }

    [Fact]
    public void AbortSkipsLaterProcessorsExceptRunIfAborted()
    {
      var args = new TestArgs();

      // The two-argument overload names the group and the pipeline separately and must resolve the
      // same pipeline as "test.aborted".
      CreateService().Run("test", "aborted", args);

      Assert.True(args.IsAborted);
      // "skipped" is missing because it came after the abort, while "always" still ran because of
      // runIfAborted.
      Assert.Equal(new[] { "a", "abort", "always" }, args.Log);
    }

    [Fact]
    public async Task AsyncPipelineAwaitsProcessorsAndRefusesRun()
    {
      var service = CreateService();
      var args = new TestArgs();

      await service.RunAsync("test.async", args);

      // The async entry comes before "sync" even though that processor yields, so RunAsync awaits
      // each processor before starting the next.
      Assert.Equal(new[] { "async", "sync" }, args.Log);
      // A pipeline that contains an async processor cannot be run through the synchronous Run.
      Assert.Throws<InvalidOperationException>(() => service.Run("test.async", new TestArgs()));
    }

    [Fact]
    public void ParallelRunsShareOneSetOfProcessors()
    {
      var service = CreateService();
      var runs = Enumerable.Range(0, 50).Select(i => new TestArgs()).ToList();

      // Fifty concurrent runs through the two active processors of "test.ordered", each run with
      // its own args.
      Parallel.ForEach(runs, args => service.Run("test.ordered", args));

      // Only two distinct instances appear across all runs, so processors are created once per
      // pipeline and reused. Per-run data must therefore travel in the args, not in processor
      // fields.
      Assert.Equal(2, runs.SelectMany(args => args.Instances).Distinct().Count());
    }
  }

  public class TestArgs : PipelineArgs
  {
    public List<object> Instances { get; } = new List<object>();

    public List<string> Log { get; } = new List<string>();
  }

  public class RecordingProcessor : IPipelineProcessor<TestArgs>, IInitializeProcessor
  {
    private readonly string name;
    /// <summary>
    /// Filled by Initialize from the processor element's attributes. Process reads it without a
    /// null check, so Initialize must run before the first Process.
    /// </summary>
    private IReadOnlyDictionary<string, string> parameters;

    public RecordingProcessor(string name)
    {
      this.name = name;
    }

    public void Initialize(IReadOnlyDictionary<string, string> parameters)
    {
      this.parameters = parameters;
    }

    public void Process(TestArgs args)
    {
      // Example: the processor with <param>b</param> and custom="x" logs "b=x"; a processor
      // without that attribute logs only its name.
      args.Log.Add(this.parameters.TryGetValue("custom", out var custom) ? this.name + "=" + custom : this.name);
      args.Instances.Add(this);
    }
  }

  public class AbortingProcessor : IPipelineProcessor<PipelineArgs>
  {
    /// <summary>
    /// The cast throws for args that are not TestArgs; these pipelines are only ever run with
    /// TestArgs.
    /// </summary>
    public void Process(PipelineArgs args)
    {
      ((TestArgs)args).Log.Add("abort");
      // Sets the abort flag on the shared args, which makes the service skip later processors
      // unless they are marked runIfAborted.
      args.AbortPipeline();
    }
  }

  public class AsyncRecordingProcessor : IAsyncPipelineProcessor<TestArgs>
  {
    public async Task ProcessAsync(TestArgs args)
    {
      // Yielding makes the rest of the method run as a continuation, so the ordering test only
      // passes if the service really awaits it.
      await Task.Yield();
      args.Log.Add("async");
    }
  }
}
