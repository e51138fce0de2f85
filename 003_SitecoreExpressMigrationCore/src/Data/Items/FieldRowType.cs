/*
 * Versioned is Shared | Unversioned (1 | 2 = 3), so a flag test for either bit also matches
 * Versioned.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Data.Items
{
  [Flags]
  public enum FieldRowType : byte
  {
    Shared = 0x1,
    Unversioned = 0x2,
    Versioned = 0x3
  }
}
