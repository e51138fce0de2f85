using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Pipelines
{
  /// <summary>
  /// Base of the arguments shared by the processors of one pipeline run.
  /// </summary>
  public abstract class PipelineArgs
  {
    /// <summary>
    /// Free slots for processors that pass data on without a member of their own.
    /// </summary>
    [NotNull]
    public IDictionary<string, object> CustomData { get; } = new Dictionary<string, object>();

    public bool IsAborted { get; private set; }

    /// <summary>
    /// The processors after this one run only when they are configured to run if aborted.
    /// </summary>
    public void AbortPipeline()
    {
      this.IsAborted = true;
    }
  }
}
