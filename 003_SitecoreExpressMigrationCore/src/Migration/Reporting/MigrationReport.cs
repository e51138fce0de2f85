/*
 * Result of building a migration report: only the path of the report file, which must not be
 * empty.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Migration.Reporting
{
	/// <summary>
	/// Default <see cref="IMigrationReport"/> implementation
	/// </summary>
	public class MigrationReport : IMigrationReport
	{
		public string ReportFilePath { get; }

	    public MigrationReport(string filePath)
		{
			Assert.ArgumentNotNullOrEmpty(filePath, nameof(filePath));
			ReportFilePath = filePath;
		}
	}
}
