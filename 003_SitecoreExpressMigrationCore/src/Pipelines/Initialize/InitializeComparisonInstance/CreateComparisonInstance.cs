/*
 * Last step of comparison-instance initialization: it combines the item info providers, location
 * container and security provider that earlier processors left on the args into one
 * ComparisonInstance, stored in args.Instance.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  public class CreateComparisonInstance : IPipelineProcessor<InitializeComparisonInstanceArgs>
  {
    public void Process(InitializeComparisonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, "args");
      Assert.PipelineArgsMemberIsNotNull(args.ItemInfoProviders, nameof(args.ItemInfoProviders));
      Assert.PipelineArgsMemberIsNotNull(args.LocationContainer, nameof(args.LocationContainer));
      Assert.PipelineArgsMemberIsNotNull(args.SecurityDataProvider, nameof(args.SecurityDataProvider));

      // All three members are asserted above, so the Register processors that set them must run
      // before this one.
      args.Instance = new ComparisonInstance(
        args.ItemInfoProviders,
        args.LocationContainer,
        args.SecurityDataProvider);
    }
  }
}
