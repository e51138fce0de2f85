/*
 * View model and controller for the summary step. It holds the message kind the view displays and
 * exposes a command that raises ReportRequested, which SummaryStep subscribes to.
 */
using System;
using System.Windows.Input;
using Sitecore.ExpressMigration.Common.Commands;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Summary
{
  public class SummaryStepViewModel : ISummaryStepUIController
  {

    public event EventHandler ReportRequested;

    public SummaryMessageKind MessageKind { get; }

    public ICommand ShowReportCommand { get; }

    public SummaryStepViewModel(SummaryMessageKind summaryMessageKind)
    {
      // Undefined is rejected, so the view always shows one of the defined outcomes.
      Assert.ArgumentCondition(summaryMessageKind != SummaryMessageKind.Undefined, "summaryMessageKind", "Undefined message kind.");

      this.ShowReportCommand = CommandFactory.MakeSimple(() =>
      {
        // The handler is copied to a local before the null check, so an unsubscribe between the
        // check and the call cannot cause a NullReferenceException. With no subscribers, the
        // command does nothing.
        var handler = this.ReportRequested;
        handler?.Invoke(this, EventArgs.Empty);
      }, true);
      this.MessageKind = summaryMessageKind;
    }
  }
}
