/*
 * Pipeline step that turns the version key stored in InstanceInfo into an InstanceVersion object
 * and stores it on the args.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeInstance
{
  [PipelineProcessor]
  public class RegisterInstanceVersion : IPipelineProcessor<InitializeInstanceArgs>
  {
    public void Process(InitializeInstanceArgs args)
    {
      args.Version = InstanceVersion.ParseByPersistentKey(args.InstanceInfo.Version);
    }
  }
}
