using System;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Migration.Context;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.Population
{
	using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

	/// <summary>
	/// Represents a on-the-fly-created migration context containing the settings related to a particular migration.
	/// </summary>
	/// <remarks>
	/// The context is created every time the <see cref="GetMigrationContext"/> method is called on the basis of the
	/// user-specified parameters.
	/// </remarks>
	public class TransientPopulationMigrationContextSource : IPopulationMigrationContextSource
	{
		/// <summary>
		/// The migration is held by reference and only read when a context is built.
		/// </summary>
		[NotNull]
		private readonly Migration migration;

		[NotNull]
		private readonly IMigrationContextBuilder migrationContextBuilder;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransientPopulationMigrationContextSource"/> class.
		/// </summary>
		/// <param name="migrationContextBuilder">The migration context builder.</param>
		/// <param name="migration">The migration.</param>
		public TransientPopulationMigrationContextSource(
			[NotNull] IMigrationContextBuilder migrationContextBuilder, [NotNull] Migration migration)
		{
			Assert.ArgumentNotNull(migrationContextBuilder, nameof(migrationContextBuilder));
			Assert.ArgumentNotNull(migration, nameof(migration));

			this.migrationContextBuilder = migrationContextBuilder;
			this.migration = migration;
		}

		/// <inheritdoc />
		public MigrationContext GetMigrationContext()
		{
			try
			{
				// A new context is built from the stored migration on every call, so parameter
				// changes made after construction are picked up on the next call.
				return this.migrationContextBuilder.BuildMigrationContext(this.migration);
			}
			catch (Exception e)
			{
				// Any builder failure is rethrown as InvalidOperationException with the original
				// exception kept as the inner one, so callers catch one exception type.
				throw new InvalidOperationException("Unable to create migration context based on the user-specified parameters.", e);
			}
		}
	}
}
