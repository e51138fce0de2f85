using System.Collections;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Collections
{
  /// <summary>
  /// A list that threads may add to at the same time. The capacity is only the initial size; the
  /// list grows past it. Enumerate it only when no thread adds.
  /// </summary>
  public class ConcurrentCollector<T> : IEnumerable<T>
  {
    private readonly List<T> items;

    public ConcurrentCollector(int capacity)
    {
      this.items = new List<T>(capacity);
    }

    public int Count
    {
      get
      {
        lock (this.items)
        {
          return this.items.Count;
        }
      }
    }

    public void Add(T item)
    {
      lock (this.items)
      {
        this.items.Add(item);
      }
    }

    public IEnumerator<T> GetEnumerator()
    {
      return this.items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
