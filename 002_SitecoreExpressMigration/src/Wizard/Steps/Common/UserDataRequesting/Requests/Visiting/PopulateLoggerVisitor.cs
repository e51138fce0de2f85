/*
 * Hands one logger to each logger consumer reached while visiting a request tree. PropagateLogger
 * starts the visit, and each consumer visit calls SetupLogger with the logger given at
 * construction.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting
{
  public class PopulateLoggerVisitor :
    UserRequestVisitorBase, IPopulateLoggerVisitor
  {
    private ILogger Logger { get; }

    #region Constructors

    public PopulateLoggerVisitor(ILogger logger)
    {
      Assert.ArgumentNotNull(logger, nameof(logger));

      Logger = logger;
    }

    #endregion

    public void PropagateLogger(IRequestVisitorAcceptor visitorAcceptor)
    {
      visitorAcceptor.AcceptVisitor(this);
    }

    public override void VisitLoggerConsumer(ILoggerConsumer consumer)
    {
      base.VisitLoggerConsumer(consumer);

      consumer.SetupLogger(this.Logger);
    }
  }
}
