/*
 * Builds managers for the migration-switch parameters. It holds a metadata source, a disabler
 * factory and a migration storage, and passes all three unchanged to each new
 * MigrationSwitcherParamsManager.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters.MigrationConfiguration
{
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.LocalStorage;
  using Sitecore.ExpressMigration.Core.Migration.Disabler;
  using Sitecore.ExpressMigration.Core.Migration.Metadata;

  [UsedImplicitly]
  public class AdditionalParametersManagerFactory : IAdditionalParametersManagerFactory
  {
    #region Private Properties

    [NotNull]
    private IMigrationMetadataSource MigrationMetadataSource { get; }

    #endregion Private Properties

    #region Public Constructors

    /// <summary>
    /// Fills in the other two dependencies itself: a newly built MigrationDisablerFactory and the
    /// storage taken from ServiceLocator when this constructor runs.
    /// </summary>
    public AdditionalParametersManagerFactory([NotNull] IMigrationMetadataSource migrationMetadataSource)
      : this(migrationMetadataSource, new MigrationDisablerFactory(), ServiceLocator.MigrationStorage)
    {
    }

    public AdditionalParametersManagerFactory([NotNull] IMigrationMetadataSource migrationMetadataSource, [NotNull] IMigrationDisablerFactory migrationDisablerFactory, [NotNull] IMigrationStorage migrationStorage)
    {
      Assert.ArgumentNotNull(migrationMetadataSource, nameof(migrationMetadataSource));
      Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));

      this.MigrationMetadataSource = migrationMetadataSource;
      this.migrationDisablerFactory = migrationDisablerFactory;
      this.migrationStorage = migrationStorage;
    }

    #endregion Public Constructors

    #region Public Methods

    /// <summary>
    /// Each call returns a separate manager. That manager reads the migration from storage in its
    /// own constructor, so it shows the stored state at the moment Create is called.
    /// </summary>
    public IAdditionalParametersManager Create()
    {
      return new MigrationSwitcherParamsManager(this.MigrationMetadataSource, this.migrationDisablerFactory, this.migrationStorage);
    }

    #endregion Public Methods

    #region Private Fields

    [NotNull]
    private readonly IMigrationDisablerFactory migrationDisablerFactory;

    private readonly IMigrationStorage migrationStorage;

    #endregion Private Fields
  }
}
