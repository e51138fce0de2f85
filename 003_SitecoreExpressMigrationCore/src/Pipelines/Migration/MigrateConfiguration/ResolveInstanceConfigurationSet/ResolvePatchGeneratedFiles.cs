using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Files;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.ResolveInstanceConfigurationSet
{
  /// <summary>
  /// Resolves all files included within include folders with specified patch generated paths.
  /// </summary>
  public class ResolvePatchGeneratedFiles : ResolveInstanceConfigurationSetProcessor
  {
    /// <summary>
    /// Gets the patch generated files.
    /// </summary>
    public List<string> PatchGeneratedFiles { get; } = new List<string>();

    /// <summary>
    /// Gets the patch generated folders.
    /// </summary>
    public List<string> PatchGeneratedFolders { get; } = new List<string>();
      
    /// <summary>
    /// Processes the specified args.
    /// </summary>
    /// <param name="args">The args.</param>
    public override void Process(ResolveInstanceConfigurationSetArgs args)
    {
      // Explicitly listed files are added before folder contents. AddFileToSet may skip files that
      // have already been resolved.
      this.PatchGeneratedFiles.ForEach(i => this.AddFileToSet(i, args, args.PatchConfigsFileSet));

      foreach (string subFolder in this.PatchGeneratedFolders)
      {
        // The order of files within a folder follows GetFilePaths, and folders are taken in list
        // order.
        foreach (string filePath in args.ConfigLocation.GetFilePaths(subFolder))
        {
          this.AddFileToSet(filePath, args, args.PatchConfigsFileSet);
        }
      }
    }
  }
}
