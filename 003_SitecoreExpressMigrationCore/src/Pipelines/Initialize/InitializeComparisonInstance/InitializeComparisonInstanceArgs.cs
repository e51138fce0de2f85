/*
 * Carries state through the comparison-instance initialization pipeline. InstanceInfo is fixed at
 * construction, and each processor fills one settable member that later processors read, ending
 * with Instance.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Security;

  /// <summary>
  /// Represents an arguments of the InitializeComparisonInstance pipeline.
  /// </summary>
  public class InitializeComparisonInstanceArgs : PipelineArgs
  {
    public InitializeComparisonInstanceArgs(InstanceInfo instanceInfo)
    {
      Assert.ArgumentNotNull(instanceInfo, "instanceInfo");

      this.InstanceInfo = instanceInfo;
    }

    /// <summary>
    /// Set by RegisterComparisonConfigurationLocation and read by
    /// RegisterComparisonLocationContainer.
    /// </summary>
    public IReadOnlyLocationProvider ConfigurationLocation { get; set; }

    public IComparisonInstance Instance { get; set; }

    public InstanceInfo InstanceInfo { get; }

    public InstanceItemInfoProviders ItemInfoProviders { get; set; }

    /// <summary>
    /// The comparison side of this container uses keyed providers, while the source side is
    /// read-only.
    /// </summary>
    public ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> LocationContainer { get; set; }

    public IKeySecurityProvider SecurityDataProvider { get; set; }
  }
}
