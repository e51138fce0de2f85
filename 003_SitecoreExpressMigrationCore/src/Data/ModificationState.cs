/*
 * Result of comparing an entity; Unknown, with value 0, is the default.
 */
namespace Sitecore.ExpressMigration.Core.Data
{
  public enum ModificationState
  {
    Unknown, 
    Equal, 
    Modified, 
    Skipped, 
    Deleted, 
    New
  }
}
