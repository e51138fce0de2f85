/*
 * Holds a fixed list of processors and runs them on one shared args object, either directly or
 * awaiting the asynchronous ones. The constructor decides once whether any processor is
 * asynchronous, and Run refuses such a pipeline, so a single async step forces every caller
 * through RunAsync. Each step's object is cast to the processor interface for the args type only
 * when that step is reached, so a mismatch fails at that point, not when the pipeline is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.PipelinesService
{
  /// <summary>
  /// Runs its processors in order on the same args; after an abort only the processors marked to
  /// run if aborted run. A processor serves every args type its interface accepts, base types too.
  /// </summary>
  public class Pipeline : IPipeline
  {
    public Pipeline([NotNull] IReadOnlyList<ICoreProcessor> processors)
    {
      Assert.ArgumentNotNull(processors, nameof(processors));

      this.Processors = processors;
      // Looks for any closed IAsyncPipelineProcessor<> on each processor object, whatever its args
      // type, so an async processor for another args type still marks the whole pipeline as async.
      this.IsAsync = processors.Any(processor => processor.ProcessorObject.GetType().GetInterfaces()
        .Any(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IAsyncPipelineProcessor<>)));
    }

    public bool IsAsync { get; }

    public IReadOnlyList<ICoreProcessor> Processors { get; }

    public void Run<T>(T args) where T : PipelineArgs
    {
      Assert.ArgumentNotNull(args, nameof(args));
      Assert.IsTrue(!this.IsAsync, "The pipeline has asynchronous processors and should be run through RunAsync.");

      foreach (var processor in this.Processors)
      {
        // IsAborted is read again before each step, so an abort set by one processor skips every
        // later processor not flagged to run after an abort.
        if (args.IsAborted && !processor.RunIfAborted)
        {
          continue;
        }

        GetProcessor<T>(processor).Process(args);
      }
    }

    public async Task RunAsync<T>(T args) where T : PipelineArgs
    {
      Assert.ArgumentNotNull(args, nameof(args));

      foreach (var processor in this.Processors)
      {
        if (args.IsAborted && !processor.RunIfAborted)
        {
          continue;
        }

        // An object implementing both interfaces for T takes the async path here; only objects
        // without the async interface for T fall back to Process.
        if (processor.ProcessorObject is IAsyncPipelineProcessor<T> asyncProcessor)
        {
          await asyncProcessor.ProcessAsync(args);
        }
        else
        {
          GetProcessor<T>(processor).Process(args);
        }
      }
    }

    private static IPipelineProcessor<T> GetProcessor<T>(ICoreProcessor processor) where T : PipelineArgs
    {
      var result = processor.ProcessorObject as IPipelineProcessor<T>;
      Assert.IsNotNull(result, p => $"The processor {p.ProcessorObject.GetType().FullName} cannot process {typeof(T).FullName}.", processor);

      return result;
    }
  }
}
