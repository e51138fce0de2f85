/*
 * Sequence helpers: small fixed-size enumerables, splitting a sequence into fixed-size batches,
 * and variants that fetch the next element or batch on a background task while the caller handles
 * the current one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public static class EnumerableUtils
    {
        public static IEnumerable<T> MakeEnumerable<T>(T arg1, T arg2)
        {
            yield return arg1;
            yield return arg2;
        }

        public static IEnumerable<T> MakeEnumerable<T>(T arg1, T arg2, T arg3)
        {
            yield return arg1;
            yield return arg2;
            yield return arg3;
        }

        /// <summary>
        /// Wraps a single value, null included, in a sequence of one element.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T arg)
        {
            yield return arg;
        }

        /// <summary>
        /// Overlaps the source's work with the caller's work. While the caller handles the current
        /// element, a task moves the source enumerator forward. The source must allow MoveNext to
        /// be called from another thread.
        /// </summary>
        public static IEnumerable<T> ToEnumerableWithBackgroundPrefetch<T>(this IEnumerable<T> source)
        {
            Assert.ArgumentNotNull(source, nameof(source));

            using (var enumerator = source.GetEnumerator())
            {
                Task currentTask = null;
                try
                {
                    var hasElement = enumerator.MoveNext();

                    while (hasElement)
                    {
                        var current = enumerator.Current;
                        // The lambda writes the captured hasElement on the task thread. The loop
                        // reads it again only after Wait, so it always sees the finished MoveNext
                        // result.
                        currentTask = Task.Run(() => hasElement = enumerator.MoveNext());
                        yield return current;

                        // The wait has to come before Current is read. An exception thrown by the
                        // source during the background MoveNext comes up here, wrapped in an
                        // AggregateException.
                        currentTask.Wait();
                    }
                }
                finally
                {
                    // If the caller stops early, this wait keeps the enumerator from being
                    // disposed while the background MoveNext is still running.
                    currentTask?.Wait();
                }
            }
        }

        /// <summary>
        /// Splits a sequence into batches of size elements, where the last batch may be shorter.
        /// For example, 5 items with size 2 give batches of 2, 2 and 1. An empty source gives no
        /// batches.
        /// </summary>
        public static IEnumerable<IReadOnlyCollection<T>> ToPartitions<T>(this IEnumerable<T> source, int size)
        {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentCondition(size > 0, nameof(size), $"The {nameof(size)} argument should be positive.");

            var batch = new List<T>(size);

            foreach (var element in source)
            {
                batch.Add(element);

                if (batch.Count == size)
                {
                    yield return batch;
                    // A new list is started so that a batch already handed out is never changed
                    // afterwards.
                    batch = new List<T>(size);
                }
            }

            if (batch.Count > 0)
            {
                yield return batch;
            }
        }

        public static IEnumerable<IReadOnlyCollection<T>> ToPartitionsWithBackgroundPrefetch<T>(this IEnumerable<T> source, int size)
        {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentCondition(size > 0, nameof(size), $"The {nameof(size)} argument should be positive.");

            using (var enumerator = source.ToPartitions(size).GetEnumerator())
            {
                Task task = null;
                try
                {
                    var hasElement = enumerator.MoveNext();

                    while (hasElement)
                    {
                        var collection = enumerator.Current;

                        // Only a full batch can have more batches after it, so the background
                        // fetch starts only then. A short batch is always the last one, and its
                        // MoveNext runs on this thread and returns false.
                        if (collection != null && collection.Count == size)
                        {
                            task = Task.Run(() => hasElement = enumerator.MoveNext());
                        }
                        else
                        {
                            hasElement = enumerator.MoveNext();
                        }

                        yield return collection;

                        // After a short batch, task may still point to an earlier task that has
                        // already finished, so waiting on it again returns at once.
                        task?.Wait();
                    }
                }
                finally
                {
                    task?.Wait();
                }
            }
        }
    }
}
