namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;

  public class RegisterSitecoreVersion : IPipelineProcessor<InitializeInstanceArgs>
  {
    /// <summary>
    /// A Version already on the args wins and the configured string is never parsed; only when null
    /// is InstanceInfo.Version required.
    /// </summary>
    public void Process(InitializeInstanceArgs args)
    {
      // The instance version may be set. Option can be used by a client code or tests.
      // If the version is not set - parse it from the configuration value.
      if(args.Version != null)
      {
        return;
      }

      Assert.PipelineArgsMemberIsNotNullOrEmpty(args.InstanceInfo.Version, "Version is expected to be configured by UI at this moment.");
      args.Version = SitecoreVersion.Parse(args.InstanceInfo.Version);
    }
  }
}
