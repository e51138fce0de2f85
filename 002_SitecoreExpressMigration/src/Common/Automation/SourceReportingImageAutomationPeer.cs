using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Sitecore.ExpressMigration.Common.Automation
{
  /// <summary>
  /// Image peer named by the image source, so automation clients can tell which image is shown.
  /// </summary>
  public class SourceReportingImageAutomationPeer : ImageAutomationPeer
  {
    public SourceReportingImageAutomationPeer(Image owner) : base(owner)
    {
    }

    protected override string GetNameCore()
    {
      return ((Image) this.Owner).Source?.ToString() ?? base.GetNameCore();
    }
  }
}
