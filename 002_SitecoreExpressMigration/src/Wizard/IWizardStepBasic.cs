using System.Windows.Controls;
using Sitecore.ExpressMigration.Common;

namespace Sitecore.ExpressMigration.Wizard
{
  /// <summary>
  /// What the wizard shell shows of a step: its texts, its place in the groups and its view.
  /// </summary>
  public interface IWizardStepBasic
  {
    string Caption { get; }

    string GroupKey { get; }

    string MoveNextLabelOverride { get; }

    string MovePrevLabelOverride { get; }

    string ShortDescription { get; }

    string StepKey { get; }

    string Title { get; }

    IReadOnlyMutableProperty<Control> View { get; }
  }
}
