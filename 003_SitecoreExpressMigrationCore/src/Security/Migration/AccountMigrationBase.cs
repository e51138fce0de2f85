/*
 * Migrates account rows in batches. DoMigrate walks the rows from GetSourceRows, and a subclass's
 * ProcessRow queues each row through AddRow or UpdateRow. Whenever a queue reaches BatchSize, it
 * is passed to FlushNewRows or FlushUpdatedRows and emptied. After the loop, the remainders are
 * flushed and DeleteRows runs last.
 */
namespace Sitecore.ExpressMigration.Core.Security.Migration
{
    using Core.Migration.Status;
    using System;
    using System.Collections.Generic;
    using Diagnostics;
    using Pipelines.PipelinesService;
    public abstract class AccountMigrationBase<T> : SecurityMigrationBase
    {
        public int BatchSize { get; set; }

        private readonly List<T> addedRows = new List<T>();
        private readonly List<T> updatedRows = new List<T>();

        protected AccountMigrationBase(SecurityMigrationContext context, IMigrationStatusWriter migrationStatus, IPipelineService pipelineService)
            : base(context, migrationStatus, pipelineService)
        {
            // The default batch size is 100. A BatchSize of zero or less satisfies the checks in
            // DoMigrate on every row, so both queues are flushed after each row even when they are
            // empty.
            BatchSize = 100;
        }

        protected virtual void AddRow(T row)
        {
            Assert.ArgumentNotNull(row, "row");

            this.addedRows.Add(row);
        }

        protected override void CleanUp()
        {
            // Rows still queued at this point are dropped without being flushed.
            this.addedRows.Clear();
            this.updatedRows.Clear();
        }

        protected override void DoMigrate()
        {
            foreach (var aspnetRow in this.GetSourceRows())
            {
                this.ProcessRow(aspnetRow);

                if (this.addedRows.Count >= this.BatchSize)
                {
                    this.FlushAndClear(this.addedRows, this.FlushNewRows);
                }

                if (this.updatedRows.Count >= this.BatchSize)
                {
                    this.FlushAndClear(this.updatedRows, this.FlushUpdatedRows);
                }
            }

            // These final flushes run even when a queue is empty, so flush methods must accept an
            // empty sequence. Deletion happens only after every add and update has been written.
            this.FlushAndClear(this.addedRows, this.FlushNewRows);
            this.FlushAndClear(this.updatedRows, this.FlushUpdatedRows);
            this.DeleteRows();
        }

        protected virtual void UpdateRow(T row)
        {
            Assert.ArgumentNotNull(row, "row");

            this.updatedRows.Add(row);
        }

        private void FlushAndClear(List<T> rows, Action<IEnumerable<T>> flushAction)
        {
            // The same list is passed and then cleared, so a flush action must finish reading it
            // before returning and must not keep the reference.
            flushAction(rows);
            rows.Clear();
        }

        protected abstract void DeleteRows();

        protected abstract void FlushNewRows(IEnumerable<T> rows);

        protected abstract void FlushUpdatedRows(IEnumerable<T> rows);

        protected abstract IEnumerable<T> GetSourceRows();

        protected abstract void ProcessRow(T sourceRow);
    }
}
