/*
 * Sets whether a storage query runs in exclusive or shared mode. Exclusive is both the zero value
 * and the default parameter value in the storages.
 */
namespace Sitecore.ExpressMigration.Core.LocalStorage
{
    public enum QueryConcurrencyMode
    {
        Exclusive,
        Shared
    }
}
