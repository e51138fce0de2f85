/*
 * Builds the reader for the source form data and the writer for the target. The source reader is
 * chosen from the database type stored in the plugin's persistent state. SQL Server gets a runner
 * built with the injected SQL Server connection factory. SQLite gets a new SqliteConnectionFactory
 * and a connection string rewritten against the source's default root folder. The target is always
 * SQL Server and gets both a query runner and a bulk inserter built from one connection string.
 * The persistent state must already hold the connection strings and the source type, or the
 * assertions fail.
 */
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Database.SqlServer;
using Sitecore.ExpressMigration.Core.Database.Sqlite;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wffm.Database.SqlServer;
using Sitecore.ExpressMigration.Wffm.Database.Sqlite;
using Sitecore.ExpressMigration.Wffm.Extensions;
using System;

namespace Sitecore.ExpressMigration.Wffm.Database
{
    public class FormDataProviderFactory : IFormDataProviderFactory
    {
        /// <summary>
        /// Used only for the target, where rows are written in bulk.
        /// </summary>
        private readonly IBulkInsertFactory _bulkInsertFactory;
        private readonly ISqlServerConnectionFactory _sqlServerConnectionFactory;
        private readonly IDbQueryRunnerFactory _queryRunnerFactory;
        /// <summary>
        /// Rewrites SQLite connection strings so that relative file paths resolve against the
        /// source root folder.
        /// </summary>
        private readonly ISqLiteConnectionStringTuner _sqliteConnectionStringTuner;

        public FormDataProviderFactory(
            IDbQueryRunnerFactory queryRunnerFactory,
            IBulkInsertFactory bulkInsertFactory,
            ISqLiteConnectionStringTuner sqliteConnectionStringTuner,
            ISqlServerConnectionFactory sqlServerConnectionFactory)
        {
            Assert.ArgumentNotNull(queryRunnerFactory, nameof(queryRunnerFactory));
            Assert.ArgumentNotNull(bulkInsertFactory, nameof(bulkInsertFactory));
            Assert.ArgumentNotNull(sqliteConnectionStringTuner, nameof(sqliteConnectionStringTuner));
            Assert.ArgumentNotNull(sqlServerConnectionFactory, nameof(sqlServerConnectionFactory));

            _queryRunnerFactory = queryRunnerFactory;
            _bulkInsertFactory = bulkInsertFactory;
            _sqliteConnectionStringTuner = sqliteConnectionStringTuner;
            _sqlServerConnectionFactory = sqlServerConnectionFactory;
        }

        public ISourceFormDataProvider CreateSourceFormDataProvider(
            MigrationContext context,
            IPluginPersistentState persistentState)
        {
            Assert.ArgumentNotNull(context, nameof(context));
            Assert.ArgumentNotNull(persistentState, nameof(persistentState));

            var connectionString = persistentState.GetSourceConnectionString();
            // This is checked before the database type is read, so a missing string is reported
            // first even when the type is also missing.
            Assert.IsNotNullOrEmpty(connectionString, "Source connection string should be already specified.");
            var databaseType = GetDatabaseType(persistentState);
            switch (databaseType)
            {
                case DatabaseType.SqlServer:
                    return new SqlServerWffm24DataProvider(
                        _queryRunnerFactory.CreateRunner(connectionString, _sqlServerConnectionFactory));
                case DatabaseType.Sqlite:
                    // The raw string goes through the tuner so that a relative file path in it
                    // resolves against the source's default root folder.
                    var tunedConnectionString = _sqliteConnectionStringTuner.GetTunedConnectionString(
                        connectionString,
                        context.Source.Locations.Default.RootFolder);
                    return new SqliteWffm24DataProvider(
                        _queryRunnerFactory.CreateRunner(tunedConnectionString, new SqliteConnectionFactory()));
                default:
                    // Reached only for a value outside the two declared members, such as an
                    // integer cast to DatabaseType.
                    throw new InvalidOperationException("Invalid databaseType value. Value:" + databaseType);
            }
        }

        public ITargetFormDataProvider CreateTargetFormDataProvider(
            MigrationContext context,
            IPluginPersistentState persistentState)
        {
            Assert.ArgumentNotNull(context, nameof(context));
            Assert.ArgumentNotNull(persistentState, nameof(persistentState));

            var connectionString = persistentState.GetTargetConnectionString();
            Assert.IsNotNullOrEmpty(connectionString, "Target connection string should be already specified.");
            // The runner and the bulk inserter share one connection string, so truncates and
            // inserts reach the same database.
            var queryRunner = _queryRunnerFactory.CreateRunner(connectionString, _sqlServerConnectionFactory);
            var bulkInsert = _bulkInsertFactory.CreateBulkInsert(connectionString);
            return new SqlServerWffm82DataProvider(queryRunner, bulkInsert);
        }

        private DatabaseType GetDatabaseType(IPluginPersistentState persistentState)
        {
            var option = persistentState.GetSourceDatabaseType();
            // When no type has been stored, HasValue is false and this assertion fails.
            Assert.IsTrue(option.HasValue, "Source database type should be already specified.");
            return option.Value;
        }
    }
}
