/*
 * Offers the built item operation, together with both rows, to the plugin manager; when the result
 * is Exclude, the operation is dropped and the single-item pipeline is aborted.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleItem
{
  public class RunItemOperationThroughPlugins : IPipelineProcessor<PopulateSingleItemArgs>
  {
    private readonly IPluginManager pluginManager;

    public RunItemOperationThroughPlugins([NotNull] IPluginManager pluginManager)
    {
      Assert.ArgumentNotNull(pluginManager, "pluginManager");

      this.pluginManager = pluginManager;
    }

    public virtual void Process([NotNull] PopulateSingleItemArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      Assert.PipelineArgsMemberIsNotNull(args.ItemOperation, "ItemOperation");

      // The row for a missing side is normally null, because FetchItemRecord skips it.
      var result = this.pluginManager.OnItemPopulating(args.ItemOperation, args.ComparisonItemRow, args.SourceItemRow);

      // Nulling the operation before aborting leaves nothing on the args to keep; any other result
      // keeps it.
      if (result == OperationPopulationResult.Exclude)
      {
        args.ItemOperation = null;
        args.AbortPipeline();
      }
    }
  }
}
