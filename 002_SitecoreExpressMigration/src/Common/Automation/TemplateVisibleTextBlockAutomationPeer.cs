using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Sitecore.ExpressMigration.Common.Automation
{
  /// <summary>
  /// Text block peer that stays a control element when the text block is part of a control
  /// template, where the default peer hides it.
  /// </summary>
  public class TemplateVisibleTextBlockAutomationPeer : TextBlockAutomationPeer
  {
    public TemplateVisibleTextBlockAutomationPeer(TextBlock owner) : base(owner)
    {
    }

    protected override bool IsControlElementCore()
    {
      return true;
    }
  }
}
