/*
 * Creates an IMigrationReportBuilder.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
    public interface IMigrationReportBuilderFactory
    {
        IMigrationReportBuilder Create();
    }
}
