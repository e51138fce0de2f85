/*
 * Code-behind for a WPF control that shows a selectable item tree. Setting TreeDataSource builds a
 * SelectionTreeDriver, awaits its initialization, and then publishes the driver's items through
 * TreeItems. Expand, collapse and checkbox events from the templates are forwarded to that driver
 * together with the row's bound SelectionTreeItem. Each driver call runs inside a busy scope from
 * LongOperationScopeMan when one is set, so the host can show that work is under way. The handlers
 * are async void, so a new data source can arrive while an older one is still initializing.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl
{
  /// <inheritdoc cref="ContentControl" />
  /// <summary>
  /// Load and display selection tree items
  /// </summary>
  public partial class SelectionTree
  {
    public static readonly DependencyProperty ItemNameColumnTitleProperty =
      DependencyProperty.Register(nameof(ItemNameColumnTitle), typeof(string), typeof(SelectionTree));

    public static readonly DependencyProperty MigrateItemTreeColumnTitleProperty =
      DependencyProperty.Register(nameof(MigrateItemTreeColumnTitle), typeof(string), typeof(SelectionTree));

    public static readonly DependencyProperty TreeItemsProperty =
      DependencyProperty.Register(nameof(TreeItems), typeof(ObservableCollection<SelectionTreeItem>),
        typeof(SelectionTree));

    public static readonly DependencyProperty TreeDataSourceProperty =
      DependencyProperty.Register(nameof(TreeDataSource), typeof(ISelectionTreeDataSource), typeof(SelectionTree),
        new PropertyMetadata(null, OnTreeDataSourceChanged));

    /// <summary>
    /// Optional; when it is null, every busy scope below is skipped.
    /// </summary>
    public static readonly DependencyProperty LongOperationScopeManProperty =
      DependencyProperty.Register(nameof(LongOperationScopeMan), typeof(IBusyScopeManager), typeof(SelectionTree));

    public string ItemNameColumnTitle
    {
      get => (string) GetValue(ItemNameColumnTitleProperty);
      set => SetValue(ItemNameColumnTitleProperty, value);
    }

    public IBusyScopeManager LongOperationScopeMan
    {
      get => (IBusyScopeManager) GetValue(LongOperationScopeManProperty);
      set => SetValue(LongOperationScopeManProperty, value);
    }

    public string MigrateItemTreeColumnTitle
    {
      get => (string) GetValue(MigrateItemTreeColumnTitleProperty);
      set => SetValue(MigrateItemTreeColumnTitleProperty, value);
    }

    public ISelectionTreeDataSource TreeDataSource
    {
      get => (ISelectionTreeDataSource) GetValue(TreeDataSourceProperty);
      set => SetValue(TreeDataSourceProperty, value);
    }

    public ObservableCollection<SelectionTreeItem> TreeItems
    {
      get => (ObservableCollection<SelectionTreeItem>) GetValue(TreeItemsProperty);
      set => SetValue(TreeItemsProperty, value);
    }

    /// <summary>
    /// Set only after its data source has finished initializing and is still the current one; it is
    /// null while no data source is set.
    /// </summary>
    private SelectionTreeDriver Driver { get; set; }

    /// <inheritdoc />
    /// <summary>
    /// Default constructor for SelectionTree
    /// </summary>
    public SelectionTree()
    {
      InitializeComponent();
    }

    private static async void OnTreeDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var tree = (SelectionTree) d;
      var newDataSource = (ISelectionTreeDataSource) e.NewValue;

      // Clearing the data source clears the items and the driver at once, without a busy scope.
      if (newDataSource == null)
      {
        tree.TreeItems = null;
        tree.Driver = null;
        return;
      }

      // A null manager yields a null using resource, which C# accepts and does not dispose;
      // otherwise the scope stays open across the awaited initialization.
      using (tree.LongOperationScopeMan?.EnterBusyScope())
      {
        var driver = new SelectionTreeDriver(newDataSource);

        await driver.InitializeAsync();

        // The data source may have been replaced while this one initialized; the stale driver is
        // then dropped so it cannot overwrite the newer tree.
        if (!ReferenceEquals(tree.TreeDataSource, newDataSource))
        {
          return;
        }

        tree.Driver = driver;
        tree.TreeItems = driver.TreeItems;
      }
    }

    // Calls either triggerSelect or triggerUnselect,
    // in respect to the checkbox state expected after the event
    private async Task HandleCheckboxChangeAsync(object sender,
      AsyncDriverAction triggerSelect,
      AsyncDriverAction triggerUnselect)
    {
      // The event fires after the toggle, so IsChecked already holds the new state: true selects
      // and false unselects.
      var checkState = ((ToggleButton) sender).IsChecked;
      if (checkState == null)
      {
        // Strange, will happen when toggling a checkbox results in the indeterminate state
        // We don't use the indeterminate state, thus ignoring the event
        return;
      }

      var isChecked = checkState.Value;
      using (LongOperationScopeMan?.EnterBusyScope())
      {
        var tree = ResolveSelectionTree(sender);
        // Read into a local so the awaited call keeps using the same driver even if the data
        // source changes meanwhile; with no driver, the click is ignored.
        var driver = Driver;
        if (driver != null)
        {
          if (isChecked)
          {
            await triggerSelect.Invoke(driver, tree);
          }
          else
          {
            await triggerUnselect.Invoke(driver, tree);
          }
        }
      }
    }

    private async void OnCollapseItem(object sender, RoutedEventArgs e)
    {
      using (LongOperationScopeMan?.EnterBusyScope())
      {
        // With no driver, the task is null and only the tree control is notified.
        var task = Driver?.CollapseItemAsync(ResolveSelectionTree(sender));
        if (task != null)
        {
          await task;
        }

        // Notified after the driver has finished, with true for a collapse; OnExpandItem passes
        // false.
        ItemsTreeControl.NotifyTreeExpandCollapse(true);
      }
    }

    private async void OnExpandItem(object sender, RoutedEventArgs e)
    {
      using (LongOperationScopeMan?.EnterBusyScope())
      {
        var task = Driver?.ExpandItemAsync(ResolveSelectionTree(sender));
        if (task != null)
        {
          await task;
        }

        ItemsTreeControl.NotifyTreeExpandCollapse(false);
      }
    }

    private async void OnItemSelectionChanged(object sender, RoutedEventArgs e)
    {
      // Routes the row checkbox to the driver's single-item select or unselect operation.
      await HandleCheckboxChangeAsync(sender,
        (driver, item) => driver.SelectSingleItemAsync(item),
        (driver, item) => driver.UnselectSingleItemAsync(item));
    }

    private async void OnSubtreeSelectionChanged(object sender, RoutedEventArgs e)
    {
      // Same routing as OnItemSelectionChanged, but to the subtree operations.
      await HandleCheckboxChangeAsync(sender,
        (driver, item) => driver.SelectSubtreeAsync(item),
        (driver, item) => driver.UnselectSubtreeAsync(item));
    }

    private SelectionTreeItem ResolveSelectionTree(object context)
    {
      // The sender must be a FrameworkElement; if its DataContext is non-null and of another type
      // than SelectionTreeItem, the cast throws InvalidCastException.
      return (SelectionTreeItem) ((FrameworkElement) context).DataContext;
    }

    /// <summary>
    /// Lets HandleCheckboxChangeAsync take the select and unselect operations as parameters.
    /// </summary>
    private delegate Task AsyncDriverAction(SelectionTreeDriver driver, SelectionTreeItem item);
  }
}
