/*
 * Thin wrappers over string methods that fix the comparison mode, so callers never fall back to
 * culture-sensitive defaults.
 */
namespace Sitecore.ExpressMigration.Core.Extensions
{
  using System;

  public static class StringExtensions
  {
    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

    public static bool EqualsOrdinal(this string value, string other) => string.Equals(value, other, StringComparison.Ordinal);

    public static bool EqualsOrdinalIgnoreCase(this string value, string other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// An instance call, so a null value throws rather than giving false.
    /// </summary>
    public static bool StartsWithOrdinalIgnoreCase(this string value, string prefix) => value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// string.Format without a provider formats with the current culture.
    /// </summary>
    public static string FormatWith(this string format, params object[] args) => string.Format(format, args);
  }
}
