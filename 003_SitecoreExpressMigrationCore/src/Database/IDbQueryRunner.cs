/*
 * Declares how SQL is run: as a standalone statement, inside a transaction callback, nested in an
 * existing IDbTransaction, as one transaction over many parameter sets, or as queries mapped to T,
 * either as a List or as an IEnumerable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Sitecore.ExpressMigration.Core.Database
{
    public interface IDbQueryRunner
    {
        void Execute(Action<IDbTransaction> action);

        void Execute(string sql, object param = null);

        void ExecuteInSingleTransaction(string sql, IEnumerable param);

        void ExecuteNested(IDbTransaction transaction, string sql, object param = null);

        List<T> Query<T>(string sql, object param = null);

        IEnumerable<T> QueryLazy<T>(string sql, object param = null);
    }
}
