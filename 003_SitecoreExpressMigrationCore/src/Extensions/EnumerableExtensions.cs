/*
 * Small LINQ helpers: set building, one-item append, a key maximum, and a dictionary lookup that
 * gives null instead of throwing.
 */
namespace Sitecore.ExpressMigration.Core.Extensions
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Diagnostics;

  public static class EnumerableExtensions
  {
    /// <summary>
    /// Duplicates collapse by the default equality of T.
    /// </summary>
    public static HashSet<T> ToSet<T>(this IEnumerable<T> source) => new HashSet<T>(source);

    public static HashSet<T> ToSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer) => new HashSet<T>(source, comparer);

    public static IEnumerable<T> ConcatSingle<T>(this IEnumerable<T> source, T item) => source.Concat(new[] { item });

    /// <summary>
    /// Returns the first element with the greatest key, or default(T) for an empty sequence.
    /// </summary>
    public static T MaxByOrDefault<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
    {
      Assert.ArgumentNotNull(source, nameof(source));
      Assert.ArgumentNotNull(keySelector, nameof(keySelector));

      var comparer = Comparer<TKey>.Default;
      var result = default(T);
      var resultKey = default(TKey);
      var hasResult = false;
      foreach (var item in source)
      {
        var key = keySelector(item);
        // hasResult makes the first item win even when its key compares below default(TKey); the
        // strict ">" keeps the earliest on ties, so keys 3, 5, 5 give the first 5.
        if (!hasResult || comparer.Compare(key, resultKey) > 0)
        {
          result = item;
          resultKey = key;
          hasResult = true;
        }
      }

      return result;
    }

    public static TValue GetValueOrNull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : class
    {
      TValue value;
      // Gives null both for a missing key and for a key stored with a null value.
      return dictionary.TryGetValue(key, out value) ? value : null;
    }
  }
}
