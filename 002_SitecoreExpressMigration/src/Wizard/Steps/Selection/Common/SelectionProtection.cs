using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common
{
	/// <summary>
	/// Protection of the item.
	/// </summary>
	public enum SelectionProtection
	{
		/// <summary>
		/// Read-Write
		/// </summary>
		ReadWrite,

		/// <summary>
		/// Read-Only
		/// </summary>
		Readonly,
		/// <summary>
		/// Cannot Access
		/// </summary>
		NoAccess
	}

	/// <summary>
	/// Represents a method that performs some async action to dispose synced context from
	/// selection step.
	/// </summary>
	public delegate Task SelectionStepAsyncDisposeAction();
}
