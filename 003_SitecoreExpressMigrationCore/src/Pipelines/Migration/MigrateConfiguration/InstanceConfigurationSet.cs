using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration
{
  /// <summary>
  /// Represents instance configuration files set for pipeline purposes in form convenient for migration.
  /// </summary>
  public class InstanceConfigurationSet
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="InstanceConfigurationSet"/> class.
    /// </summary>
    /// <param name="patchGeneratedFiles">The patch generated files.</param>
    /// <param name="diffGeneratedFiles">The diff generated files.</param>
    public InstanceConfigurationSet(ICollection<ISingleConfigurationFileContainer> patchGeneratedFiles, ICollection<ISingleConfigurationFileContainer> diffGeneratedFiles)
    {
      // Both collections are kept by reference, so later additions by pipeline processors show up
      // in this set.
      Assert.ArgumentNotNull(patchGeneratedFiles, "patchGeneratedFiles");
      Assert.ArgumentNotNull(diffGeneratedFiles, "diffGeneratedFiles");

      // Patch files hold sitecore-section content such as include patches, while diff files hold
      // the rest of the instance configuration.
      this.PatchGeneratedFiles = patchGeneratedFiles;
      this.DiffGeneratedFiles = diffGeneratedFiles;
    }

    /// <summary>
    /// Gets Sitecore configuration files in form of generated sitecore config files.
    /// </summary>
    public ICollection<ISingleConfigurationFileContainer> DiffGeneratedFiles { get; }

    /// <summary>
    /// Gets Sitecore configuration files in form of patches in include folder.
    /// </summary>
    public ICollection<ISingleConfigurationFileContainer> PatchGeneratedFiles { get; }
  }
}
