/*
 * Flags for which side holds an entity; Both combines SourceOnly and ComparisonOnly, giving 1 | 2
 * = 3.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Data
{
  [Flags]
  public enum EntityExistence : byte
  {
    Unknown = 0,
    SourceOnly = 1,
    ComparisonOnly = 2,
    Both = SourceOnly | ComparisonOnly
  }
}
