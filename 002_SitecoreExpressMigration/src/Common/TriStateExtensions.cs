using Sitecore.ExpressMigration.Core.Data;

namespace Sitecore.ExpressMigration.Common
{
  public static class TriStateExtensions
  {
    /// <summary>
    /// True and False map to true and false; Indetermined, the partial state, maps to null.
    /// </summary>
    public static bool? ToNullableBool(this TriState value)
    {
      switch (value)
      {
        case TriState.True:
          return true;
        case TriState.False:
          return false;
        default:
          return null;
      }
    }
  }
}
