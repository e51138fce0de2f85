using System.Data.Common;
using System.Data.SQLite;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Wffm.BreakingChanges;
using Sitecore.ExpressMigration.Wffm.Database;
using Sitecore.ExpressMigration.Wffm.Extensions;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
	/// <summary>
	/// Form data migration strategy.
	/// </summary>
	public class FormDataMigrationStrategy : IFormDataMigrationStrategy
	{
		/// <summary>
		/// Pipes form rows and then field rows from the source form store to the target, fixing
		/// breaking changes on each row.
		/// </summary>
		private readonly IFormDataBreakingChangesFixer breakingChangesFixer;

		private readonly IPluginPersistentState persistentState;

		private readonly ISourceFormDataProvider sourceFormProvider;

		private readonly ITargetFormDataProvider targetFormProvider;

		/// <summary>
		/// ISourceFormDataProvider and IFormDataProvider should be connected before creating new instance. DbConnection should not be null.
		/// </summary>
		public FormDataMigrationStrategy(ISourceFormDataProvider sourceFormProvider, ITargetFormDataProvider targetFormProvider, IFormDataBreakingChangesFixer breakingChangesFixer, IPluginPersistentState persistentState)
		{
			Assert.ArgumentNotNull(sourceFormProvider, nameof(sourceFormProvider));
			Assert.ArgumentNotNull(targetFormProvider, nameof(targetFormProvider));
			Assert.ArgumentNotNull(breakingChangesFixer, nameof(breakingChangesFixer));
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			this.sourceFormProvider = sourceFormProvider;
			this.targetFormProvider = targetFormProvider;
			this.breakingChangesFixer = breakingChangesFixer;
			this.persistentState = persistentState;

			// Rows are read and inserted 1000 per batch unless changed before migrating.
			BatchSize = 1000;
		}

		public int BatchSize { get; set; }

		/// <summary>
		/// Migrates the DbConnection form and field data.
		/// </summary>
		public void MigrateAllFormsData()
		{
			// The stored status makes the run resumable: forms already copied are skipped and only
			// field data is redone after a restart.
			if (persistentState.GetFormDataMigrationStatus() == FormDataMigrationStatus.None)
			{
				MigrateFormData();

				// Status advances only after every batch succeeds; an exception leaves it
				// unchanged, so the phase reruns from scratch.
				persistentState.SetFormDataMigrationStatus(FormDataMigrationStatus.FormRowsMigrated);
			}

			if (persistentState.GetFormDataMigrationStatus() == FormDataMigrationStatus.FormRowsMigrated)
			{
				MigrateFieldData();

				persistentState.SetFormDataMigrationStatus(FormDataMigrationStatus.Done);
			}
		}

		/// <summary>
		/// Resets migration status in persistent storage.
		/// </summary>
		public void ResetStatus()
		{
			persistentState.SetFormDataMigrationStatus(FormDataMigrationStatus.None);
		}

		/// <summary>
		/// Migrates the target DbConnection field data.
		/// </summary>
		private void MigrateFieldData()
		{
			var dataCleanupIsRequired = true;

			var fieldDataRowSequence = sourceFormProvider.GetFieldDataRowsLazy(BatchSize);
			foreach (var dataRowList in fieldDataRowSequence.ToEnumerableWithBackgroundPrefetch())
			{
				// Clearing happens on the first batch only, so an empty source leaves the target
				// table untouched.
				if (dataCleanupIsRequired)
				{
					// Clear the table at first iteration, because migration operation can be restarted many times.
					targetFormProvider.ClearFieldData();
					dataCleanupIsRequired = false;
				}

				foreach (var row in dataRowList)
				{
					breakingChangesFixer.FixFieldDataRow(row);
				}

				// Rows are fixed in place before insert, so the inserted list carries the repaired
				// values.
				targetFormProvider.InsertFieldData(dataRowList);
			}
		}

		/// <summary>
		/// Migrates the target DbConnection from data.
		/// </summary>
		private void MigrateFormData()
		{
			var dataCleanupIsRequired = true;

			var formDataRowSequence = sourceFormProvider.GetFormDataRowsLazy(BatchSize);
			foreach (var dataRowList in formDataRowSequence.ToEnumerableWithBackgroundPrefetch())
			{
				if (dataCleanupIsRequired)
				{
					// Clear the table at first iteration, because migration operation can be restarted many times.
					targetFormProvider.ClearFormData();
					dataCleanupIsRequired = false;
				}

				foreach (var row in dataRowList)
				{
					breakingChangesFixer.FixFormDataRow(row);
				}

				targetFormProvider.InsertFormData(dataRowList);
			}
		}
	}
}
