using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet
{
  /// <summary>
  /// Resolves all files included within App_Config folder.
  /// </summary>
  public class ResolveDiffGeneratedFiles : ResolveInstanceConfigurationSetProcessor
  {
    private const string AppConfigRelativePath = @"App_Config";

    /// <summary>
    /// Processes the specified args.
    /// </summary>
    /// <param name="args">The args.</param>
    public override void Process(ResolveInstanceConfigurationSetArgs args)
    {
      // Everything under App_Config goes to the diff set. Files that earlier processors already
      // resolved may be skipped by AddFileToSet.
      foreach (string filePath in args.ConfigLocation.GetFilePaths(AppConfigRelativePath))
      {
        this.AddFileToSet(filePath, args, args.DiffConfigsFileSet);
      }
    }
  }
}
