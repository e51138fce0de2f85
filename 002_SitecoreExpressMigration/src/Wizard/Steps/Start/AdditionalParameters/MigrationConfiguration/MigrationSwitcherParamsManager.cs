/*
 * Turns migration metadata into a list of on/off parameters and writes the user's choices back.
 * The constructor loads or creates the stored migration and wraps it in an in-memory disabler. It
 * then builds one model per metadata entry, selected when that key is not disabled. Save copies
 * each selection back through the disabler and stores the migration.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.AdditionalParameters.MigrationConfiguration
{
  using System.Collections.Generic;
  using System.Linq;

  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.LocalStorage;
  using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
  using Sitecore.ExpressMigration.Core.Migration.Disabler;
  using Sitecore.ExpressMigration.Core.Migration.Metadata;

  public class MigrationSwitcherParamsManager : IAdditionalParametersManager
  {
    #region Public Constructors

    public MigrationSwitcherParamsManager(
      [NotNull] IMigrationMetadataSource migrationMetadataSource,
      [NotNull] IMigrationDisablerFactory migrationDisablerFactory,
      [NotNull] IMigrationStorage migrationStorage)
    {
      Assert.ArgumentNotNull(migrationStorage, nameof(migrationStorage));
      Assert.ArgumentNotNull(migrationMetadataSource, nameof(migrationMetadataSource));
      Assert.ArgumentNotNull(migrationDisablerFactory, nameof(migrationDisablerFactory));

      // A null result from storage is replaced by an empty entity, so Migration and the disabler
      // always have an object to work on.
      var migration = migrationStorage.GetOrCreateMigration() ?? Migration.CreateEmptyEntity();

      this.Migration = migration;
      this.MigrationMetadataSource = migrationMetadataSource;
      // The disabler is built over the same migration instance that Save later writes, so its
      // changes are what gets stored.
      this.MigrationDisabler = migrationDisablerFactory.CreateInMemoryDisabler(migration);
      this.migrationStorage = migrationStorage;
      // This must run after MigrationDisabler and MigrationMetadataSource are assigned, because
      // GetParameters reads both.
      this.AdditionalParameters = this.GetParameters();
    }

    #endregion Public Constructors

    #region Public Properties

    public IEnumerable<IAdditionalParameterModel> AdditionalParameters { get; }

    public bool IsModified => this.AdditionalParameters.Any(p => p.IsModified());

    public Migration Migration { get; }

    [NotNull]
    private IMigrationDisabler MigrationDisabler { get; }

    [NotNull]
    private IMigrationMetadataSource MigrationMetadataSource { get; }

    #endregion Public Properties

    #region Public Methods

    public void Save()
    {
      // When nothing has changed, the method returns early and storage is neither touched nor
      // written.
      if (!this.IsModified)
      {
        return;
      }

      foreach (var parameter in this.AdditionalParameters)
      {
        // Every parameter is written back, not only the changed ones. Selection maps to the
        // inverse of disabled: a key that was disabled and then ticked by the user gets
        // SetDisabled(key, false).
        this.MigrationDisabler.SetDisabled(parameter.MigrationKey, !parameter.IsSelectedMut.Value);
      }

      this.migrationStorage.SaveMigration(this.Migration);
    }

    #endregion Public Methods

    #region Private Fields

    [NotNull]
    private readonly IMigrationStorage migrationStorage;

    #endregion Private Fields

    #region Private Methods

    [NotNull]
    [ItemNotNull]
    [Pure]
    private IEnumerable<AdditionalParameterModel> GetParameters()
    {
      // Building a list makes the models once. Later reads of AdditionalParameters get the same
      // instances, so edits to IsSelectedMut are still there when Save runs.
      var resultModels = new List<AdditionalParameterModel>();

      foreach (var data in this.MigrationMetadataSource.MigrationMetadata)
      {
        var migrationKey = data.MigrationKey;
        var isDisabled = this.MigrationDisabler.IsDisabled(migrationKey);

        var model = new AdditionalParameterModel(data.MigrationTitle, !isDisabled, migrationKey);

        resultModels.Add(model);
      }

      return resultModels;
    }

    #endregion Private Methods
  }
}
