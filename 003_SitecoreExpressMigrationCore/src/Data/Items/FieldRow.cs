using System;

namespace Sitecore.ExpressMigration.Core.Data.Items
{
  /// <summary>
  /// A row of one of the three field tables; FieldType tells which. Shared rows have no language.
  /// </summary>
  public class FieldRow
  {
    public ID Id { get; set; }

    public ID FieldId { get; set; }

    public FieldRowType FieldType { get; set; }

    public string Language { get; set; }

    public int Version { get; set; }

    public string Value { get; set; }

    public DateTime Created { get; set; }

    public DateTime Updated { get; set; }

    // Equality tests, not flag tests: Versioned has the Shared and Unversioned bits set.
    public bool IsShared => this.FieldType == FieldRowType.Shared;

    public bool IsUnversioned => this.FieldType == FieldRowType.Unversioned;

    public bool IsVersioned => this.FieldType == FieldRowType.Versioned;
  }
}
