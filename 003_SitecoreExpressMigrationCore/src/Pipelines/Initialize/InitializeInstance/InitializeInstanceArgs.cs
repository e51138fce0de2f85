/*
 * Carries state through the source-instance initialization pipeline. InstanceInfo is fixed at
 * construction and supplies the folder, connection strings and version text, while each processor
 * fills one settable member that later processors read.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Data.Instance;
  using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Files;
  using Sitecore.ExpressMigration.Core.Security;

  /// <summary>
  /// Represents an arguments of the InitializeInstance pipeline.
  /// </summary>
  public class InitializeInstanceArgs : PipelineArgs
  {
    public InitializeInstanceArgs(InstanceInfo instanceInfo)
    {
      Assert.ArgumentNotNull(instanceInfo, "instanceInfo");

      this.InstanceInfo = instanceInfo;
    }

    public ILocationProvider ConfigurationLocation { get; set; }

    public IInstance Instance { get; set; }

    public IInstanceConfiguration InstanceConfiguration { get; set; }

    public InstanceInfo InstanceInfo { get; }

    /// <summary>
    /// Kept on the args so that RegisterItemInfoProviders can wrap these same core and master data
    /// providers.
    /// </summary>
    public InstanceItemDataProviders ItemDataProviders { get; set; }

    public InstanceItemInfoProviders ItemInfoProviders { get; set; }

    public ILocationContainer<ILocationProvider, ILocationProvider> LocationContainer { get; set; }

    public ISecurityDataProvider SecurityDataProvider { get; set; }

    /// <summary>
    /// May be preset before the pipeline runs, in which case RegisterSitecoreVersion leaves it as
    /// is instead of parsing InstanceInfo.Version.
    /// </summary>
    public SitecoreVersion Version { get; set; }
  }
}
