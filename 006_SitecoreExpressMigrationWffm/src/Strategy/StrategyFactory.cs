using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Plugin.Persistence;
using Sitecore.ExpressMigration.Core.VolatileItems;
using Sitecore.ExpressMigration.Wffm.BreakingChanges;
using Sitecore.ExpressMigration.Wffm.Database;
using Sitecore.ExpressMigration.Wffm.Extensions;
using Sitecore.ExpressMigration.Wffm.Versioning;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
	/// <summary>
	/// Provides default Wffm strategies.
	/// </summary>
	public class StrategyFactory : IStrategyFactory
	{
		private readonly IFormDataProviderFactory providerFactory;
		private readonly IWffmVersionInfoRepository versionInfoRepository;

		public StrategyFactory(IFormDataProviderFactory providerFactory, IWffmVersionInfoRepository versionInfoRepository)
		{
			Assert.ArgumentNotNull(providerFactory, nameof(providerFactory));
			Assert.ArgumentNotNull(versionInfoRepository, nameof(versionInfoRepository));

			this.providerFactory = providerFactory;
			this.versionInfoRepository = versionInfoRepository;
		}

		/// <summary>
		/// Creates form migration strategy.
		/// </summary>
		public IFormDataMigrationStrategy CreateFormDataMigrationStrategy(MigrationContext context, IPluginPersistentState persistentState)
		{
			Assert.ArgumentNotNull(context, nameof(context));
			Assert.ArgumentNotNull(persistentState, nameof(persistentState));

			// Source version is required to find a corresponding version info.
			Assert.IsNotNull(persistentState.SourceVersion, "Source version should be already specified.");
			var sourceWffmVersion = versionInfoRepository.FindWffmVersionInfo(persistentState.SourceVersion);

			// Target version is required to find a corresponding version info.
			Assert.IsNotNull(persistentState.TargetVersion, "Target version should be already specified.");
			var targetWffmVersion = versionInfoRepository.FindWffmVersionInfo(persistentState.TargetVersion);

			// If forms standalone database is not supported by one of versions then there is no source/target database at all:
			// in this case return NOP strategy that will completely skips enterprise-only forms migration.
			if (!sourceWffmVersion.IsStandaloneDatabaseSupported || !targetWffmVersion.IsStandaloneDatabaseSupported)
			{
				return new NullFormDataMigrationStrategy();
			}

			var breakingChangesFixer = new FormDataBreakingChangesFixer();

			// Providers are created only after the version check, so no connection is made when
			// migration is skipped.
			var sourceFormProvider = providerFactory.CreateSourceFormDataProvider(context, persistentState);

			var targetFormProvider = providerFactory.CreateTargetFormDataProvider(context, persistentState);

			// Each call builds a fresh fixer and providers; nothing is shared between strategies.
			var strategy = new FormDataMigrationStrategy(sourceFormProvider, targetFormProvider, breakingChangesFixer, persistentState);
			return strategy;
		}

		/// <summary>
		/// Creates a strategy to work with WFM list fields.
		/// </summary>
		public IListFieldStrategy CreateListFieldStrategy()
		{
			return new ListFieldStrategy();
		}

		/// <summary>
		/// Creates a strategy to work with WFM save actions.
		/// </summary>
		public ISaveActionsStrategy CreateSaveActionsStrategy()
		{
			return new SaveActionsStrategy();
		}

		/// <summary>
		/// Creates a strategy to work with WFM tracking fields.
		/// </summary>
		public ITrackingFieldStrategy CreateTrackingFieldStrategy(MigrationContext context)
		{
			Assert.ArgumentNotNull(context, nameof(context));

			return new TrackingFieldStrategy(context);
		}

		/// <summary>
		/// Creates a strategy to work with WFM volatile items.
		/// </summary>
		public IVolatileItemStrategy CreateVolatileItemStrategy(MigrationContext context)
		{
			Assert.ArgumentNotNull(context, nameof(context));

			return new VolatileItemStrategy(context, new VolatileItemInspector());
		}
	}
}
