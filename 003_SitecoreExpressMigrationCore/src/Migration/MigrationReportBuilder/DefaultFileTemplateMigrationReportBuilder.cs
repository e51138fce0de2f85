/*
 * Supplies the report template to the shared report-building flow by reading it from a file whose
 * path is fixed at construction. The base class then fills the template and writes the report. The
 * file is read again on every build, so changes made to it between builds show up in the next
 * report.
 */
namespace Sitecore.ExpressMigration.Core.Migration.MigrationReportBuilder
{
  using System.Text;

  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Globalization;
  using Sitecore.ExpressMigration.Core.Migration.MigrationReportBuilder.ReportData;

  /// <summary>
  /// Represents file based implementation of <see cref="IMigrationReportBuilder"/>.
  /// </summary>
  public class DefaultFileTemplateMigrationReportBuilder : MigrationReportBuilderBase
  {
    #region Properties
    
    /// <summary>
    /// Gets the file template path.
    /// </summary>
    [NotNull]
    protected string FileTemplatePath { get; }

    #endregion Properties

    #region Constructors
    
    /// <summary>
    /// Only the template path is kept here. The other four arguments go unchanged to the base
    /// constructor, which checks them before this body runs.
    /// </summary>
    public DefaultFileTemplateMigrationReportBuilder([NotNull] string fileTemplatePath, [NotNull] IMigrationReportDataFactory migrationReportDataPopulationFactory, [NotNull] string reportFilePath, [NotNull] string logFolderLocation, [NotNull] ILocalizationService localizationService)
      : base(migrationReportDataPopulationFactory, reportFilePath, logFolderLocation, localizationService)
    {
      Assert.ArgumentNotNullOrEmpty(fileTemplatePath, "fileTemplatePath");

      this.FileTemplatePath = fileTemplatePath;
    }

    #endregion Constructors

    #region Protected methods
    
    #region Overrides of MigrationReportBuilderBase

    /// <summary>
    /// Gets the report template source.
    /// </summary>
    /// <returns>
    /// The report template source.
    /// </returns>
    [NotNull]
    protected override string GetReportTemplateSource()
    {
      // A missing file fails with a message that names the path, before ReadAllText is attempted.
      Assert.IsTrue(System.IO.File.Exists(this.FileTemplatePath), string.Format("File {0} does not exist.", (object)this.FileTemplatePath));

      // The whole template is read into one string as UTF-8. The base class then rejects it if it
      // is empty.
      return System.IO.File.ReadAllText(this.FileTemplatePath, Encoding.UTF8);
    }
    #endregion

    #endregion Protected methods
  }
}
