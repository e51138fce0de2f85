using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
  /// <summary>
  /// The structure, that contains element xpath reference and possible diff parameters 
  /// for supported nodes
  /// </summary>
  public class ConfigSection
  {
    /// <summary>
    /// The factory overloads fill in whichever generator is not given explicitly; each one
    /// delegates to the last constructor, which asserts that all three values are non-null.
    /// </summary>
    public ConfigSection([NotNull]string path, [NotNull]IDifferenceGeneratorFactory differenceGeneratorFactory) : this(path, differenceGeneratorFactory.CreatePatchGenerator(),differenceGeneratorFactory.CreateDiffGenerator())
    {      
    }

    public ConfigSection([NotNull] string path, [NotNull]IDifferenceGeneratorFactory differenceGeneratorFactory, IPatchGenerator patchGenerator) : this(path, patchGenerator, differenceGeneratorFactory.CreateDiffGenerator())
    {
    }

    public ConfigSection([NotNull] string path, [NotNull]IDifferenceGeneratorFactory differenceGeneratorFactory, IDiffGenerator diffGenerator) : this(path, differenceGeneratorFactory.CreatePatchGenerator(), diffGenerator)
    {
    }

    public ConfigSection([NotNull] string path, [NotNull]IPatchGenerator patchGenerator, IDiffGenerator diffGenerator)
    {
      Assert.ArgumentNotNullOrEmpty(path, nameof(path));
      Assert.ArgumentNotNull(patchGenerator, nameof(patchGenerator));
      Assert.ArgumentNotNull(diffGenerator, nameof(diffGenerator));

      this.Path = path;
      this.PatchGenerator = patchGenerator;
      this.DiffGenerator = diffGenerator;
    }

    /// <summary>
    /// Marks the element as one, that can not be deleted, even if it is missing in the comparison configuration.
    /// This is necessary to exclude nodes that are considered to be deleted, but in fact were injected by sitecore itself, such as NopDatabase,
    /// or referneced forom the other part of the configuration e.g. reference of the IIndexRebuildStrategy.
    /// <para><c>Default value : false</c></para> 
    /// </summary>
    /// <value><c>true</c> if it can not be deleted; otherwise, <c>false</c>.</value>
    public bool CanNotBeDeleted { get; set; }

    /// <summary>
    /// Gets the difference generator, that is applicable for the node - <see cref="IDiffGenerator" />.
    /// </summary>
    /// <value>The diff generator.</value>
    public  IDiffGenerator DiffGenerator { get; }

    /// <summary>
    /// Gets the patch generator, that is applicable for the node.
    /// </summary>
    /// <value>The patch generator.</value>
    public  IPatchGenerator PatchGenerator { get; }

    /// <summary>
    /// Contains the list of the attributes, that are not required in the supported node.
    /// </summary>
    public List<string> OptionalAttributes { get; } = new List<string>();

    /// <summary>
    /// Contains the list of required attributes for the supported node, e.g.
    /// "Name" for the DataProvider configuration.
    /// </summary>
    public List<string> RequiredAttributes { get; } = new List<string>();

    /// <summary>
    /// Gets the path xpath to the node.
    /// </summary>
    /// <value>The path.</value>
    public string Path { get; }

    /// <summary>
    /// Skips the author nodes during detection. 
    /// This is necessary to exclude nodes that have attributes added by sitecore.
    /// <para><c>Default value : false</c></para> 
    /// </summary>
    /// <value><c>true</c> if the attributes should be skipped; otherwise, <c>false</c>.</value>
    public bool SkipAttributes { get; set; }

    /// <summary>
    /// Gets or sets whether element patch generation must be skipped. This allows to override skipping logic e.g for inline attributes.
    /// <para><c>Default value : false</c></para> 
    /// </summary>
    public bool SkipPatchGeneration { get; set; }

  }
}
