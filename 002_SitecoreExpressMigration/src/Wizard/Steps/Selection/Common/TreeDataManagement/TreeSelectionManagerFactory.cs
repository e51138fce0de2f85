/*
 * Creates a new TreeSelectionManager over the given storage on each call, rejecting a null storage
 * before construction.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{

  using Sitecore.ExpressMigration.Core.Data;

  public class TreeSelectionManagerFactory : ITreeSelectionManagerFactory
  {
    public ITreeSelectionManager CreateManager(IOperationInfoStorage storage)
    {
      Assert.ArgumentNotNull(storage, "storage");

      return new TreeSelectionManager(storage);
    }
  }
}
