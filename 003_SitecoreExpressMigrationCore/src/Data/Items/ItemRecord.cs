using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Data.Items
{
  /// <summary>
  /// An item row with all its field rows.
  /// </summary>
  public class ItemRecord
  {
    public ItemRecord(ItemRow itemDefinition, IEnumerable<FieldRow> fields)
    {
      Assert.ArgumentNotNull(itemDefinition, nameof(itemDefinition));
      Assert.ArgumentNotNull(fields, nameof(fields));

      this.ItemDefinition = itemDefinition;
      this.Fields = new FieldCollection(fields);
    }

    public ItemRow ItemDefinition { get; }

    public FieldCollection Fields { get; }

    /// <summary>
    /// Gives the (language, version) pairs of the versioned fields. With
    /// includeUnversionedLanguages, each language that has only unversioned fields is added with
    /// version 0.
    /// </summary>
    public IReadOnlyCollection<ItemVersion> GetVersions(bool includeUnversionedLanguages)
    {
      var versions = this.Fields
        .Where(f => f.IsVersioned)
        .Select(f => new { f.Language, f.Version })
        .Distinct()
        .Select(v => new ItemVersion(v.Language, v.Version))
        .ToList();

      if (includeUnversionedLanguages)
      {
        var versionedLanguages = new HashSet<string>(versions.Select(v => v.Language), StringComparer.OrdinalIgnoreCase);
        var unversionedLanguages = this.Fields
          .Where(f => f.IsUnversioned && !versionedLanguages.Contains(f.Language))
          .Select(f => f.Language)
          .Distinct(StringComparer.OrdinalIgnoreCase);

        versions.AddRange(unversionedLanguages.Select(language => new ItemVersion(language, 0)));
      }

      return versions;
    }
  }
}
