/*
 * Collection that batches bulk changes: each range method edits the inner list directly, which
 * skips per-item events, and then raises one Reset together with Count and indexer change notices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Sitecore.ExpressMigration.Common
{
  /// <summary>
  /// An observable collection whose range operations raise one Reset notification instead of one
  /// per item.
  /// </summary>
  public class ExtendedObservableCollection<T> : ObservableCollection<T>
  {
    public void AddRange(IEnumerable<T> items)
    {
      this.CheckReentrancy();
      foreach (var item in items)
      {
        this.Items.Add(item);
      }

      this.RaiseReset();
    }

    public void RemoveRange(int index, int count)
    {
      this.CheckReentrancy();
      for (int i = 0; i < count; i++)
      {
        // Removing at the same index each time works because later items shift down: index 2 with
        // count 3 removes the items that were first at 2, 3 and 4.
        this.Items.RemoveAt(index);
      }

      this.RaiseReset();
    }

    public void ReplaceAllItems(IEnumerable<T> items)
    {
      this.CheckReentrancy();
      this.Items.Clear();
      foreach (var item in items)
      {
        this.Items.Add(item);
      }

      this.RaiseReset();
    }

    private void RaiseReset()
    {
      this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Count)));
      // Item[] is the property name that bindings use for the indexer.
      this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
      this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
  }
}
