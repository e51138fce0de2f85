namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet
{
  /// <summary>
  /// Ensures the resolved configuration set is saved into the result.
  /// </summary>
  public class BuildResult : ResolveInstanceConfigurationSetProcessor
  {
    /// <summary>
    /// Processes the specified args.
    /// </summary>
    /// <param name="args">The args.</param>
    public override void Process(ResolveInstanceConfigurationSetArgs args)
    {
      // The working collections are handed over by reference, so this should run last; anything
      // added afterwards would still show up in Result.
      args.Result = new InstanceConfigurationSet(args.PatchConfigsFileSet, args.DiffConfigsFileSet);
    }
  }
}
