/*
 * Marker attribute with no members, recorded on its targets only in DEBUG builds.
 */
using System;
using System.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Diagnostics
{
  [Conditional("DEBUG")]
  public class UsedInConfigurationAttribute : Attribute
  {
  }
}
