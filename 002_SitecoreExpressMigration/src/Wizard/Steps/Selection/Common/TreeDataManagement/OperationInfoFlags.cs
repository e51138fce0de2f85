using System;
using System.IO.Compression;
using System.Linq;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
	/// <summary>
	/// Bit flags packed into one byte per node; combine them with bitwise OR, for example
	/// IsSelected | IsSelectionDirty = 0x05.
	/// </summary>
	[Flags]
	public enum OperationInfoFlags : byte
	{
		/// <summary>
		/// Nothing is here.
		/// </summary>
		None = 0x00,

		/// <summary>
		/// Item is selected.
		/// </summary>
		IsSelected = 0x01,

		/// <summary>
		/// Subtree of the item is modified - some of the child items are selected/unselected.
		/// </summary>
		IsSubtreeModified = 0x02,

		/// <summary>
		/// Item requires selection recalculation and in general value can't be trusted until the next selections recalculation.
		/// </summary>
		IsSelectionDirty = 0x04,

		/// <summary>
		/// <see cref="IsSelected"/> value, that was originally (according databases) for the entity.
		/// The actual <see cref="IsSelected"/> might differ from that values.
		/// </summary>
		IsSelectedOriginal = 0x08
	}
}
