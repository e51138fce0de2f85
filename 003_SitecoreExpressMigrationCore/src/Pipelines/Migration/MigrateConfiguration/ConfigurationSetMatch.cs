using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration
{
  /// <summary>
  /// Represents result of matching two configuration sets, that is needed for proper source Sitecore instance migration.
  /// </summary>
  public class ConfigurationSetMatch
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationSetMatch"/> class.
    /// </summary>
    /// <param name="patchGeneratedFiles">The patch generated files.</param>
    /// <param name="diffGeneratedFiles">The diff generated files.</param>
    /// <param name="addedFiles">The added files.</param>
    public ConfigurationSetMatch(ICollection<IConfigurationFilesContainer> patchGeneratedFiles, ICollection<IConfigurationFilesContainer> diffGeneratedFiles, ICollection<ISingleConfigurationFileContainer> addedFiles)
    {
      // Only the collections must be non-null. Any of them may be empty when the two instances
      // have nothing in that category.
      Assert.ArgumentNotNull(patchGeneratedFiles, "patchGeneratedFiles");
      Assert.ArgumentNotNull(diffGeneratedFiles, "diffGeneratedFiles");
      Assert.ArgumentNotNull(addedFiles, "addedFiles");

      // The collections are stored without copying, so the caller still owns them and may change
      // them later.
      this.PatchGeneratedFiles = patchGeneratedFiles;
      this.DiffGeneratedFiles = diffGeneratedFiles;
      this.AddedFiles = addedFiles;
    }

    /// <summary>
    /// Gets added configuration files (new files).
    /// </summary>
    public ICollection<ISingleConfigurationFileContainer> AddedFiles { get; }

    /// <summary>
    /// Gets diff configuration files (modified files).
    /// </summary>
    public ICollection<IConfigurationFilesContainer> DiffGeneratedFiles { get; }

    /// <summary>
    /// Gets the patch generated files.
    /// </summary>
    public ICollection<IConfigurationFilesContainer> PatchGeneratedFiles { get; }
  }
}
