/*
 * Keeps the latest Capacity values added, in a fixed-size ring buffer guarded by a lock. GetAll
 * copies them out from oldest to newest.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Migration.LimitedMessages
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Core.Collections;

  public class LimitedEntriesCollector<T> : IAddOnlyCollection<T>
  {
    private readonly object syncRoot = new object();

    public LimitedEntriesCollector(int capacity)
    {
      if (capacity < 1)
      {
        throw new ArgumentOutOfRangeException(nameof(capacity), capacity, "Capacity should be greater than 0.");
      }

      this.Capacity = capacity;
      this.Buffer = new T[capacity];
    }

    /// <summary>
    /// Once more than Capacity values have been added, Count stays at Capacity.
    /// </summary>
    public int Count => Math.Min(this.SequenceCount, this.Capacity);

    private T[] Buffer { get; }

    private int Capacity { get; }

    /// <summary>
    /// Counts every Add ever made, not just the values still held, and picks both the write slot
    /// and the oldest slot.
    /// </summary>
    private int SequenceCount { get; set; }

    public void Add(T value)
    {
      lock (this.syncRoot)
      {
        // New writes wrap around onto the oldest slot after the buffer is full.
        this.Buffer[this.SequenceCount % this.Capacity] = value;

        this.SequenceCount++;
      }
    }

    public IReadOnlyList<T> GetAll()
    {
      lock (this.syncRoot)
      {
        int count = this.Count;
        var result = new T[count];

        for (int i = 0; i < count; i++)
        {
          result[i] = this.Buffer[this.GetElementOffsetByLogicalIndex(i)];
        }

        return result;
      }
    }

    public IEnumerator<T> GetEnumerator()
    {
      return this.GetAll().GetEnumerator();
    }

    private int GetElementOffsetByLogicalIndex(int index)
    {
      // Example: Capacity 3 after 5 adds gives SequenceCount 5; logical 0 maps to slot (5+0)%3 =
      // 2, which holds the 3rd value added, the oldest one kept.
      return this.SequenceCount < this.Capacity ? index : (this.SequenceCount + index) % this.Capacity;
    }
    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
