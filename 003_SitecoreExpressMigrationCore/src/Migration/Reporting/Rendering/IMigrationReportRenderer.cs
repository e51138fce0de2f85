/*
 * Renders report data to a file in an output directory, named from a base file name given without
 * extension.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Reporting.Rendering
{
    public interface IMigrationReportRenderer
    {
        IMigrationReport RenderReport(MigrationReportData data, string outputDir, string fileNameNoExt);
    }
}
