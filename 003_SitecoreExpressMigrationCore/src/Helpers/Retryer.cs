/*
 * Runs an operation up to a set number of times with a pause between tries. Each failure is
 * logged, and similar exceptions are collected only once. If every try fails, one aggregate
 * exception holding the distinct errors is thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public class Retryer : IRetryer
    {
        private readonly int interval;

        private readonly ILogger logger;

        private readonly int maxTries;

        public Retryer(int interval, int maxTries)
            : this(interval, maxTries, ServiceLocator.Logger)
        {
        }

        public Retryer(int interval, int maxTries, ILogger logger)
        {
            // The interval is passed to Thread.Sleep and so is given in milliseconds. Zero retries
            // at once, and negative values are rejected.
            Assert.ArgumentCondition(interval > -1, nameof(interval),
                "Interval between tries should not be negative.");

            Assert.ArgumentCondition(maxTries > 0, nameof(maxTries), "The maximum number of tries should be positive.");

            Assert.ArgumentNotNull(logger, nameof(logger));

            this.interval = interval;
            this.maxTries = maxTries;
            this.logger = logger;
        }

        public virtual void Execute(Action action)
        {
            Assert.ArgumentNotNull(action, nameof(action));

            // The action is wrapped in a function that returns null, so both overloads share one
            // retry loop.
            Func<object> func = () =>
            {
                action();
                return null;
            };

            Execute(func);
        }

        public virtual T Execute<T>(Func<T> func)
        {
            Assert.ArgumentNotNull(func, nameof(func));

            var exceptions = new List<Exception>();

            // Example: with maxTries 3 and interval 1000, there are at most three calls and two
            // one-second pauses, which block the calling thread. No pause follows the last try.
            for (int i = 1; i <= maxTries; i++)
            {
                try
                {
                    return func();
                }
                catch (Exception exception)
                {
                    logger.Warn($"[Retryer] Try {i} failed with exception.", exception);

                    // Three identical TimeoutException failures leave one stored exception, so the
                    // final message reads "3 error(s) occurred. Unique error(s): 1."
                    var similarExceptionExists = exceptions.Any(stored => AreSimilarExceptions(stored, exception));

                    if (!similarExceptionExists)
                    {
                        exceptions.Add(exception);
                    }

                    if (i < maxTries)
                    {
                        Thread.Sleep(interval);
                    }
                }
            }

            // This is reached only when every try threw, so the count of maxTries in the message
            // matches the number of failures.
            throw new RetryerAggregateException($"{maxTries} error(s) occurred. Unique error(s): {exceptions.Count}.", exceptions);
        }

        /// <summary>
        /// Two exceptions count as similar when their type, HResult and message all match. Stack
        /// traces and inner exceptions are not compared.
        /// </summary>
        private bool AreSimilarExceptions(Exception first, Exception second)
        {
            return first.GetType() == second.GetType() 
                && first.HResult == second.HResult 
                && first.Message == second.Message;
        }
    }
}
