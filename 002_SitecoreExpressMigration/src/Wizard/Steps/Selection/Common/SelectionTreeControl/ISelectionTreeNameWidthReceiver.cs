namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
	/// <summary>
	/// Receives the measured width of an item name, for example to align columns.
	/// </summary>
	public interface ISelectionTreeNameWidthReceiver
	{
		/// <summary>
		/// Notifies about item name width.
		/// </summary>
		/// <param name="width">The width.</param>
		void NotifyAboutNameWidth( double width );
	}
}
