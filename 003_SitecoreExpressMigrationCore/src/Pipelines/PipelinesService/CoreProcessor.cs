/*
 * Pairs a processor object built from configuration with its runIfAborted flag, which the pipeline
 * checks before each step once the args are aborted.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.PipelinesService
{
  public class CoreProcessor : ICoreProcessor
  {
    public CoreProcessor([NotNull] object processorObject, bool runIfAborted)
    {
      Assert.ArgumentNotNull(processorObject, nameof(processorObject));

      this.ProcessorObject = processorObject;
      this.RunIfAborted = runIfAborted;
    }

    public object ProcessorObject { get; }

    public bool RunIfAborted { get; }
  }
}
