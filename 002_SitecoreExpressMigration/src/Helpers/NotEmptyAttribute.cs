using System;

namespace Sitecore.ExpressMigration.Helpers
{
  /// <summary>
  /// Marks a string parameter that must not be empty.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class NotEmptyAttribute : Attribute
  {
  }
}
