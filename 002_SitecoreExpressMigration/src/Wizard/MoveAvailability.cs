/*
 * States whether a wizard move can happen, cannot, or is invalid.
 */
namespace Sitecore.ExpressMigration.Wizard
{
  public enum MoveAvailability
  {
    Available,
    NotAvailable,
    Invalid
  }
}
