/*
 * Creates a new SubtreeModificationArranger over the given storage on each call.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.TreeDataManagement
{
  public class SubtreeModificationArrangerFactory : ISubtreeModificationArrangerFactory
  {
    public ISubtreeModificationArranger CreateArranger(IOperationInfoStorage storage)
    {
      return new SubtreeModificationArranger(storage);
    }
  }
}
