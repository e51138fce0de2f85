/*
 * Opens external resources: it highlights a report file on the file system or opens a link in a
 * browser.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
	public interface IExternalResourcesRunner
	{
		void HighlightFileOnFileSystem( string fileReportPath );

		void OpenLinkInBrowser( string link );
	}
}
