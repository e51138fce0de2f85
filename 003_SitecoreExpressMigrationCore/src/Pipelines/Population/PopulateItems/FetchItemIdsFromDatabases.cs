/*
 * Fills the pipeline args with the item ID collections read from the source and comparison info
 * providers, after asserting that both providers are present.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateItems
{
  public class FetchItemIdsFromDatabases : IPipelineProcessor<PopulateItemsArgs>
  {
    public virtual void Process([NotNull] PopulateItemsArgs args)
    {
      Assert.PipelineArgsMemberIsNotNull(args.SourceInfo, "SourceInfo");
      Assert.PipelineArgsMemberIsNotNull(args.ComparisonInfo, "ComparisonInfo");

      args.SourceIds = args.SourceInfo.GetItemIds();
      args.ComparisonIds = args.ComparisonInfo.GetItemIds();
    }
  }
}
