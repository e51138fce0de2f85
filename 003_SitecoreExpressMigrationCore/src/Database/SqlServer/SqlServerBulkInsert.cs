namespace Sitecore.ExpressMigration.Core.Database.SqlServer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using Sitecore.ExpressMigration.Core.Diagnostics;

    /// <summary>
    /// Handles SQL Server <see cref="SqlBulkCopy"/> bulk inserts.
    /// </summary>
    public class SqlServerBulkInsert : IBulkInsert
    {
        /// <summary>
        /// The connection factory
        /// </summary>
        private readonly ISqlServerConnectionFactory connectionFactory;
        /// <summary>
        /// The connection string
        /// </summary>
        private readonly string connectionString;
        /// <summary>
        /// The tables
        /// </summary>
        private readonly Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlServerBulkInsert" /> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="connectionFactory">The connection factory.</param>
        public SqlServerBulkInsert(string connectionString, ISqlServerConnectionFactory connectionFactory)
        {
            Assert.ArgumentNotNullOrEmpty(connectionString, nameof(connectionString));
            Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));

            this.connectionString = connectionString;
            this.connectionFactory = connectionFactory;
        }

        /// <summary>
        /// Writes the specified rows to the specified destination table.
        /// Results in a new transaction being created every time.
        /// </summary>
        /// <typeparam name="T">The row type.</typeparam>
        /// <param name="destinationTableName">The name of the destination table.</param>
        /// <param name="rows">The rows to insert.</param>
        /// <exception cref="SqlException">Unable to insert the bulk.</exception>
        public void Write<T>(string destinationTableName, IEnumerable<T> rows)
        {
            Assert.ArgumentNotNullOrEmpty(destinationTableName, "destinationTableName");
            Assert.ArgumentNotNull(rows, nameof(rows));

            using (var connection = this.connectionFactory.CreateSqlConnection(this.connectionString))
            {
                connection.Open();

                var table = this.GetTable(connection, destinationTableName);
                var properties = TypeDescriptor.GetProperties(typeof(T));
                var values = rows.Select(
                    r =>
                        {
                            var row = table.NewRow();
                            foreach (PropertyDescriptor property in properties)
                            {
                                // A null property value becomes DBNull, which DataRow requires.
                                // Every public property of T must match a column name, or this
                                // throws.
                                row[property.Name] = property.GetValue(r) ?? DBNull.Value;
                            }

                            return row;
                        }).ToArray();

                using (var transaction = connection.BeginTransaction())
                {
                    // KeepIdentity writes the row values into identity columns instead of letting
                    // the server generate them.
                    using (var bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.KeepIdentity, transaction))
                    {
                        bulkCopy.DestinationTableName = destinationTableName;
                        bulkCopy.WriteToServer(values);
                        // If WriteToServer throws, Commit is skipped and disposing the transaction
                        // rolls back the whole batch.
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the table.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="tableName">Name of the table.</param>
        /// <returns>An empty copy of the table schema.</returns>
        /// <exception cref="System.Exception">Unable to obtain the schema.</exception>
        private DataTable GetTable(SqlConnection connection, string tableName)
        {
            DataTable table;
            // Schemas are cached by table name for the life of this instance, and the dictionary
            // is not synchronized between threads.
            if (!this.tables.TryGetValue(tableName, out table))
            {
                table = new DataTable();
                var schemaCommand = this.connectionFactory
                    .CreateSqlCommand(string.Format("SELECT TOP 0 * FROM [{0}]", tableName.Replace("]", "]]")), connection);
                using (var schemaReader = schemaCommand.ExecuteReader())
                {
                    var schemaData = schemaReader.GetSchemaTable();
                    Assert.IsNotNull(schemaData, "The schema table is null.");

                    foreach (var row in schemaData.Rows.OfType<DataRow>())
                    {
                        var columnName = row.Field<string>("ColumnName");
                        table.Columns.Add(columnName, row.Field<System.Type>("DataType"));
                    }
                }

                this.tables[tableName] = table;
            }

            // A clone is returned so each write fills a fresh empty table and the cached schema
            // never gains rows.
            return table.Clone();
        }
    }
}
