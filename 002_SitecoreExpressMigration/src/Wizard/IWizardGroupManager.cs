/*
 * Maps a non-null group key to a non-null display title.
 */
namespace Sitecore.ExpressMigration.Wizard
{
    using Sitecore.ExpressMigration.Core.Diagnostics;

    public interface IWizardGroupManager
    {
        [NotNull]
        string GetTitleByKey([NotNull] string groupKey);
    }
}
