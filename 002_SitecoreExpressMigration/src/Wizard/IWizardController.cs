using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// The wizard as a step sees it.
  /// </summary>
  public interface IWizardController : IWizardNavigationController, IBusyScopeManager
  {
    IUserInteraction UserInteraction { get; }

    Task MoveToNextStepAsync();
  }
}
