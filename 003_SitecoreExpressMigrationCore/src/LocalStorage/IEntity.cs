/*
 * Base for locally stored records, giving each one a settable long identifier.
 */
namespace Sitecore.ExpressMigration.Core.LocalStorage
{
    public interface IEntity
    {
        long Id { get; set; }
    }
}
