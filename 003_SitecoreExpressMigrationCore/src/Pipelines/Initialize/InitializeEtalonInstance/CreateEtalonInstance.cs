/*
 * Pipeline step that builds the etalon instance from the providers and location container gathered
 * on the args. It asserts that all three are present and stores the result in args.Instance, where
 * callers read it.
 */
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance
{
  [PipelineProcessor]
  public class CreateEtalonInstance : IPipelineProcessor<InitializeEtalonInstanceArgs>
  {
    public void Process([NotNull] InitializeEtalonInstanceArgs args)
    {
      Assert.ArgumentNotNull(args, nameof(args));
      Assert.PipelineArgsMemberIsNotNull(args.ItemInfoProviders, nameof(args.ItemInfoProviders));
      Assert.PipelineArgsMemberIsNotNull(args.LocationContainer, nameof(args.LocationContainer));
      Assert.PipelineArgsMemberIsNotNull(args.SecurityDataProvider, nameof(args.SecurityDataProvider));

      args.Instance = new EtalonInstance(
        args.ItemInfoProviders,
        args.LocationContainer,
        args.SecurityDataProvider);
    }
  }
}
