/*
 * Carries the data for the etalon-instance initialization pipeline. Only InstanceInfo is required
 * at construction. The nullable members are filled in by processors as the pipeline runs:
 * CreateEtalonInstance needs ItemInfoProviders, LocationContainer and SecurityDataProvider, and it
 * sets Instance.
 */
using Sitecore.ExpressMigration.Core.Data.Instance;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Security;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeEtalonInstance
{
  public class InitializeEtalonInstanceArgs : PipelineArgs
  {
    public InitializeEtalonInstanceArgs([NotNull] InstanceInfo instanceInfo)
    {
      Assert.ArgumentNotNull(instanceInfo, nameof(instanceInfo));

      InstanceInfo = instanceInfo;
    }

    [CanBeNull]
    public IReadOnlyLocationProvider ConfigurationLocation { get; set; }

    [CanBeNull]
    public IEtalonInstance Instance { get; set; }

    [NotNull]
    public InstanceInfo InstanceInfo { get; }

    [CanBeNull]
    public InstanceItemInfoProviders ItemInfoProviders { get; set; }

    [CanBeNull]
    public ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> LocationContainer { get; set; }

    [CanBeNull]
    public IKeySecurityProvider SecurityDataProvider { get; set; }
  }
}
