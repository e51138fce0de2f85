/*
 * Executes an action, or a function returning T, through the retrying implementation.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Helpers
{
    public interface IRetryer
    {
        void Execute(Action action);

        T Execute<T>(Func<T> func);
    }
}
