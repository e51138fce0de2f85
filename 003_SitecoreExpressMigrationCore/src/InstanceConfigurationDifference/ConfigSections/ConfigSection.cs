using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigSections
{
  /// <summary>
  /// The configuration section.
  /// </summary>
  public class ConfigSection
  { 
    /// <summary>
    /// Gets or sets a value indicating whether [can not be deleted].
    /// </summary>
    /// <value>
    /// <c>true</c> if [can not be deleted]; otherwise, <c>false</c>.
    /// </value>
    public bool CanNotBeDeleted { get; set; }

    /// <summary>
    /// Gets the diff generator.
    /// </summary>
    /// <value>
    /// The diff generator.
    /// </value>
    public IDiffGenerator DiffGenerator { get; }

    /// <summary>
    /// Gets or sets a value indicating whether [ignore element changes].
    /// </summary>
    /// <value>
    /// <c>true</c> if [ignore element changes]; otherwise, <c>false</c>.
    /// </value>
    public bool IgnoreElementChanges { get; set; }

    /// <summary>
    /// Gets a list of optional XML element attributes that are used to determine whether the config node should be patched or not.
    /// </summary>
    public List<string> OptionalAttributes { get; } = new List<string>();

    /// <summary>
    /// Gets the patch generator.
    /// </summary>
    /// <value>
    /// The patch generator.
    /// </value>
    public IPatchGenerator PatchGenerator { get; }

    /// <summary>
    /// Gets the path.
    /// </summary>
    /// <value>
    /// The path.
    /// </value>
    public string Path { get; }

    /// <summary>
    /// Gets or sets a value indicating whether [skip attributes].
    /// </summary>
    /// <value>
    /// <c>true</c> if [skip attributes]; otherwise, <c>false</c>.
    /// </value>
    public bool SkipAttributes { get; set; }

    /// <summary>
    /// Gets a list of required XML element attributes that are used to determine whether the config node should be patched or not. All the required attributes must exist on the node or the node will not be patched.
    /// </summary>
    public List<string> RequiredAttributes { get; } = new List<string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigSection"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="differenceGeneratorFactory">The difference generator factory.</param>
    public ConfigSection(string path, IDifferenceGeneratorFactory differenceGeneratorFactory)
      : this(path, differenceGeneratorFactory.CreatePatchGenerator(), differenceGeneratorFactory.CreateDiffGenerator())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigSection"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="differenceGeneratorFactory">The difference generator factory.</param>
    /// <param name="patchGenerator">The patch generator.</param>
    public ConfigSection(string path, IDifferenceGeneratorFactory differenceGeneratorFactory, IPatchGenerator patchGenerator)
      : this(path, patchGenerator, differenceGeneratorFactory.CreateDiffGenerator())
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigSection"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="differenceGeneratorFactory">The difference generator factory.</param>
    /// <param name="diffGenerator">The difference generator.</param>
    public ConfigSection(string path, IDifferenceGeneratorFactory differenceGeneratorFactory, IDiffGenerator diffGenerator)
      : this(path, differenceGeneratorFactory.CreatePatchGenerator(), diffGenerator)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigSection"/> class.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <param name="patchGenerator">The patch generator.</param>
    /// <param name="diffGenerator">The difference generator.</param>
    public ConfigSection(string path, IPatchGenerator patchGenerator, IDiffGenerator diffGenerator)
    {
      // The path is required and must not be empty. A leading "//" later selects matching on local
      // name only.
      Assert.ArgumentNotNullOrEmpty(path, nameof(path));
      Assert.ArgumentNotNull(patchGenerator, nameof(patchGenerator));
      Assert.ArgumentNotNull(diffGenerator, nameof(diffGenerator));

      this.Path = path;
      this.PatchGenerator = patchGenerator;
      this.DiffGenerator = diffGenerator;
    }
  }
}
