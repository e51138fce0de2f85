/*
 * Creates a tree selection manager that works on a given operation info storage.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	public interface ITreeSelectionManagerFactory
	{
		ITreeSelectionManager CreateManager( IOperationInfoStorage storage );
	}
}
