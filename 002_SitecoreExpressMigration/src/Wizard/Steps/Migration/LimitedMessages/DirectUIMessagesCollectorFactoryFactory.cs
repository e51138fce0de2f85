/*
 * Builds factories of collectors that write each message to the UI at once. All factories share
 * one UI runner, and each one passes its capacity to every collector it creates. The collectors
 * use no background runner.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
  using Core.Diagnostics;
  using Core.Migration.Status;
  using Sitecore.ExpressMigration.Common.SyncContext;
  using System.Windows.Threading;
  public class DirectUIMessagesCollectorFactoryFactory : IUIMessagesCollectorFactoryFactory
  {
    private ISyncContextRunner UISyncContextRunner { get; }
    /// <summary>
    /// Uses the UI runner at normal dispatcher priority.
    /// </summary>
    public DirectUIMessagesCollectorFactoryFactory()
      : this(new UISyncContextRunner(DispatcherPriority.Normal))
    {
    }

    public DirectUIMessagesCollectorFactoryFactory(ISyncContextRunner uiSyncContextRunner)
    {
      Assert.ArgumentNotNull(uiSyncContextRunner, nameof(uiSyncContextRunner));
      this.UISyncContextRunner = uiSyncContextRunner;
    }

    public IMigrationMessagesCollectorFactoryEx Create(int capacity)
    {
      return new DirectUIMessagesCollectorFactory(capacity, this.UISyncContextRunner);
    }

    private class DirectUIMessagesCollectorFactory : IMigrationMessagesCollectorFactoryEx
    {
      private readonly int capacity;
      private readonly ISyncContextRunner uiContextRunner;

      public DirectUIMessagesCollectorFactory(int capacity, ISyncContextRunner uiContextRunner)
      {
        this.capacity = capacity;
        this.uiContextRunner = uiContextRunner;
      }

      public IMigrationMessagesCollector Create()
      {
        return new DirectUIMessagesCollector(this.capacity, this.uiContextRunner);
      }

      /// <summary>
      /// There is no background runner to switch off.
      /// </summary>
      public void DisablePerformanceMode()
      {
        // no action required
      }
    }
  }
}
