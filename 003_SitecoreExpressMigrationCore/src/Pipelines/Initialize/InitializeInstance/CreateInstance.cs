/*
 * Last step of source-instance initialization: it combines the configuration, item info and data
 * providers, location container, security provider and version from the args into one Instance,
 * stored in args.Instance.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Diagnostics;

  /// <summary>
  /// Creates <see cref="IInstance"/>.
  /// </summary>
  public class CreateInstance : IPipelineProcessor<InitializeInstanceArgs>
  {
    public virtual void Process(InitializeInstanceArgs args)
    {
      // These members are filled by RegisterConfiguration, RegisterItemDataProviders,
      // RegisterItemInfoProviders, RegisterLocationContainer, RegisterSecurityDataProvider and
      // RegisterSitecoreVersion (Version may also be preset by the caller), so those processors
      // must come first.
      Assert.PipelineArgsMemberIsNotNull(args.InstanceConfiguration, nameof(args.InstanceConfiguration));
      Assert.PipelineArgsMemberIsNotNull(args.ItemDataProviders, nameof(args.ItemDataProviders));
      Assert.PipelineArgsMemberIsNotNull(args.ItemInfoProviders, nameof(args.ItemInfoProviders));
      Assert.PipelineArgsMemberIsNotNull(args.LocationContainer, nameof(args.LocationContainer));
      Assert.PipelineArgsMemberIsNotNull(args.SecurityDataProvider, nameof(args.SecurityDataProvider));
      Assert.PipelineArgsMemberIsNotNull(args.Version, nameof(args.Version));

      args.Instance = new Data.Instance.Instance(
        args.InstanceConfiguration,
        args.ItemInfoProviders,
        args.ItemDataProviders,
        args.LocationContainer,
        args.SecurityDataProvider,
        args.Version);
    }
  }
}
