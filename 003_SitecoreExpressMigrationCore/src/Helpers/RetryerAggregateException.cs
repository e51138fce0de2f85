/*
 * Wraps a message and several exceptions in one AggregateException subtype.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    /// <summary>
    /// It adds no members, so its only use is letting handlers catch it by type.
    /// </summary>
    public class RetryerAggregateException : AggregateException
    {
        /// <summary>
        /// AggregateException's constructor throws ArgumentNullException if the collection or any
        /// element in it is null.
        /// </summary>
        public RetryerAggregateException(string message, IEnumerable<Exception> innerExceptions) : base(message, innerExceptions)
        {
        }
    }
}
