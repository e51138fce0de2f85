using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.Selection
{
	/// <summary>
	/// Maps the selection checkbox state to the operation state that gets stored.
	/// </summary>
	public interface ISelectionToOperationStateConverter
	{
		/// <summary>
		/// Gets the state of the operation based on selection.
		/// </summary>
		/// <param name="isSelected">if set to <c>true</c> operation is selected.</param>
		/// <returns></returns>
		OperationState GetOperationState( bool isSelected );
	}
}
