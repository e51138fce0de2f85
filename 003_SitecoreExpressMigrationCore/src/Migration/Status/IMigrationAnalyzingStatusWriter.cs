/*
 * Write side of analyzing: start and finish markers plus count increments.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Status
{
    public interface IMigrationAnalyzingStatusWriter
    {
        void IncreaseAnalyzedCount(uint value);

        void SetAnalyzingFinished();

        void SetAnalyzingStarted();
    }
}
