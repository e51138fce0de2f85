using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Plugin;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleItem
{
  /// <summary>
  /// Lets plugins change the item record after it has been resolved and before it is written.
  /// </summary>
  public class RunItemThroughPlugins : IPipelineProcessor<MigrateSingleItemArgs>
  {
    private readonly IPluginManager pluginManager;

    public RunItemThroughPlugins([NotNull] IPluginManager pluginManager)
    {
      Assert.ArgumentNotNull(pluginManager, "pluginManager");

      this.pluginManager = pluginManager;
    }

    public virtual void Process([NotNull] MigrateSingleItemArgs args)
    {
      Assert.ArgumentNotNull(args, "args");

      // A deleted item has no record, so there is nothing for plugins to change.
      if (args.IsProcessed || args.Item == null)
      {
        return;
      }

      this.pluginManager.OnItemMigrating(args.Operation, args.Item);
    }
  }
}
