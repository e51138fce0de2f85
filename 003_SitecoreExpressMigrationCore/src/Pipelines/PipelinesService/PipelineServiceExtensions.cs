/*
 * Lets callers name a pipeline as one dotted string and passes its two parts to the service's
 * two-argument Run or RunAsync. Both methods check the service for null first, then split the
 * name, so a null service fails before the name is checked.
 */
using System.Threading.Tasks;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.PipelinesService
{
  /// <summary>
  /// Runs a pipeline by one dotted name, "group.name".
  /// </summary>
  public static class PipelineServiceExtensions
  {
    public static void Run<T>([NotNull] this IPipelineService pipelineService, [NotNull] string pipelineName, T args) where T : PipelineArgs
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      var parts = SplitName(pipelineName);
      pipelineService.Run(parts[0], parts[1], args);
    }

    public static Task RunAsync<T>([NotNull] this IPipelineService pipelineService, [NotNull] string pipelineName, T args) where T : PipelineArgs
    {
      Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));

      var parts = SplitName(pipelineName);
      return pipelineService.RunAsync(parts[0], parts[1], args);
    }

    /// <summary>
    /// The group ends at the first dot; the rest is the name.
    /// </summary>
    private static string[] SplitName(string pipelineName)
    {
      Assert.ArgumentNotNullOrEmpty(pipelineName, nameof(pipelineName));

      // A count of 2 splits only at the first dot: "items.save.before" gives "items" and
      // "save.before", while "items" gives one part and fails the check below; ".save" gives an
      // empty group that this check lets through.
      var parts = pipelineName.Split(new[] { '.' }, 2);
      Assert.ArgumentCondition(parts.Length == 2, nameof(pipelineName), "The pipeline name should have the form 'group.name'.");

      return parts;
    }
  }
}
