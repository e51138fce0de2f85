/*
 * Population progress recorded for a migration: none, in progress, done, error, or repopulation
 * required.
 */
namespace Sitecore.ExpressMigration.Core.LocalStorage.Migrations
{
    public enum PopulationState
    {
        None,

        InProgress,

        Done,

        Error,

        RePopulationRequired
    }
}
