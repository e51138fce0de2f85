/*
 * Builds factories of batching message collectors that share a single UI runner and a single
 * background runner. Each Create call produces a factory with its own delayer, made from the
 * current AggregateTimeDelay. Every collector made by that factory starts a worker thread on the
 * shared runner. Disabling performance mode through any factory switches that shared runner off
 * for all of them.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
  using Sitecore.ExpressMigration.Common.Delay;
  using Core.Diagnostics;
  using Core.Migration.Status;
  using Sitecore.ExpressMigration.Common.SyncContext;
  using System.Windows.Threading;

  public class AggregatingUIMessagesCollectorFactoryFactory : IUIMessagesCollectorFactoryFactory
  {
    /// <summary>
    /// Uses the UI runner at normal dispatcher priority together with a new dedicated background
    /// runner.
    /// </summary>
    public AggregatingUIMessagesCollectorFactoryFactory()
      : this(new UISyncContextRunner(DispatcherPriority.Normal), new PerformanceBackgroundRunner())
    {
    }

    public AggregatingUIMessagesCollectorFactoryFactory(ISyncContextRunner uiContextRunner, IPerformanceBackgroundRunner performanceBackgroundRunner)
    {
      Assert.ArgumentNotNull(uiContextRunner, nameof(uiContextRunner));
      Assert.ArgumentNotNull(performanceBackgroundRunner, nameof(performanceBackgroundRunner));

      this.UIContextRunner = uiContextRunner;
      this.PerformanceBackgroundRunner = performanceBackgroundRunner;
      // Handed to FixedThreadSleepDelayer in Create; a change only affects factories created
      // afterwards.
      this.AggregateTimeDelay = 200;
    }

    public int AggregateTimeDelay { get; set; }

    public IPerformanceBackgroundRunner PerformanceBackgroundRunner { get; }

    private ISyncContextRunner UIContextRunner { get; }

    public IMigrationMessagesCollectorFactoryEx Create(int capacity)
    {
      return new AggregatingUIMessagesCollectorFactory(
        capacity,
        new FixedThreadSleepDelayer(this.AggregateTimeDelay),
        this.UIContextRunner,
        this.PerformanceBackgroundRunner);
    }

    /// <summary>
    /// All collectors it creates share its delayer and runners.
    /// </summary>
    private class AggregatingUIMessagesCollectorFactory : IMigrationMessagesCollectorFactoryEx
    {
      public AggregatingUIMessagesCollectorFactory(
        int capacity,
        IDelayer delayer,
        ISyncContextRunner uiContextRunner,
        IPerformanceBackgroundRunner performanceBackgroundRunner)
      {
        this.Capacity = capacity;
        this.Delayer = delayer;
        this.UiContextRunner = uiContextRunner;
        this.PerformanceBackgroundRunner = performanceBackgroundRunner;
      }

      private int Capacity { get; }

      private IDelayer Delayer { get; }

      private IPerformanceBackgroundRunner PerformanceBackgroundRunner { get; }

      private ISyncContextRunner UiContextRunner { get; }

      public IMigrationMessagesCollector Create()
      {
        // Adds a worker thread before each collector is made; after performance mode is disabled
        // this starts no thread.
        this.PerformanceBackgroundRunner.AddWorker();
        // The runner must also implement ISyncContextRunner, or the cast throws
        // InvalidCastException.
        return new AggregatingUIMessagesCollector(this.Capacity, this.Delayer, this.UiContextRunner, (ISyncContextRunner)this.PerformanceBackgroundRunner);
      }

      /// <summary>
      /// Acts on the runner shared by every factory from the outer class, and in the shown code it
      /// cannot be turned back on.
      /// </summary>
      public void DisablePerformanceMode()
      {
        this.PerformanceBackgroundRunner.DisablePerformanceMode();
      }
    }
  }
}
