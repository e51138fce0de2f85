/*
 * Read-only collection contract with a single Add operation and no removal.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Collections
{
  public interface IAddOnlyCollection<T> : IReadOnlyCollection<T>
  {
    void Add(T value);
  }
}
