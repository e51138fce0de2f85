/*
 * Kind of change to an XML attribute between compared configurations: added, modified or deleted.
 */
namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public enum AttributeChangeType
    {
        Added,

        Modified,

        Deleted
    }
}
