/*
 * Kind of change to a whole XML element: added, modified or deleted.
 */
namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public enum ElementChangeType
    {
        Added,

        Modified,

        Deleted
    }
}
