namespace Sitecore.ExpressMigration.Core.Data
{
  /// <summary>
  /// Describes three-state logic.
  /// </summary>
  public enum TriState : byte
  {
    /// <summary>
    /// Stored as a byte, with Indetermined as the third value.
    /// </summary>
    False = 0,
    True = 1,
    Indetermined = 2
  }
}
