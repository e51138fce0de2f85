/*
 * Kind of change shown for a tree node; NotModified is zero, so an unset value of this type reads
 * as NotModified.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
	public enum SelectionTreeNodeModification
	{
		NotModified = 0,

		Modified = 1,
		New = 2,

		Deleted = 3
	}
}
