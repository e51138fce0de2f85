/*
 * Builds the wizard's "options to migrate" request. It is a labeled group with one checkbox for
 * each migration whose metadata allows disabling. Each checkbox takes its initial value from an
 * in-memory disabler created for the current migration and saves its value back to that disabler.
 * The group is valid only when at least one box is checked. Before saving, it asks for
 * confirmation when the user's changes leave an item database migration on but the files migration
 * off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Sitecore.ExpressMigration.Core;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Migration.Disabler;
using Sitecore.ExpressMigration.Core.Migration.Metadata;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Mixins;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters
{
    public class CreateOptionsToMigrate : IPipelineProcessor<CreateBasicParametersArgs>
    {
        private IMigrationDisablerFactory MigrationDisablerFactory { get; }

        private IMigrationMetadataSource MigrationMetadataSource { get; }

        /// <summary>
        /// Convenience constructor that supplies a default MigrationDisablerFactory.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public CreateOptionsToMigrate(IMigrationMetadataSource migrationMetadataSource)
            : this(migrationMetadataSource, new MigrationDisablerFactory())
        {
        }

        public CreateOptionsToMigrate(
            IMigrationMetadataSource migrationMetadataSource, IMigrationDisablerFactory migrationDisablerFactory)
        {
            Assert.ArgumentNotNull(migrationMetadataSource, "migrationMetadataSource");
            Assert.ArgumentNotNull(migrationDisablerFactory, "migrationDisablerFactory");

            MigrationMetadataSource = migrationMetadataSource;
            MigrationDisablerFactory = migrationDisablerFactory;
        }

        #region Public Interface
        public virtual void Process(CreateBasicParametersArgs args)
        {
            // A request already on the args is kept as is and not rebuilt.
            if (args.OptionsToMigrateRequest != null)
            {
                return;
            }

            // This one disabler is shared by every checkbox; their save callbacks all write into
            // it.
            var disabler = MigrationDisablerFactory.CreateInMemoryDisabler(args.Migration);

            var group = new GroupWithLabel(RequestText.Loc("Wizard_Steps_BasicParameters_OptionsToMigrate"))
            {
                new LabelBlock(RequestText.Loc("Wizard_Steps_BasicParameters_OptionsToMigrateDesc")),
            };

            // The lazy iterator is materialized once, so the group and SetupGroupBehavior hold the
            // same BoolRequest instances. Enumerating it again would create new, unrelated
            // requests.
            var optionRequests = CreateOptionRequests(disabler).ToArray();
            foreach (var wrapper in optionRequests)
            {
                group.Add(wrapper.Request);
            }

            args.OptionsToMigrateRequest = SetupGroupBehavior(group, optionRequests);
        }
        #endregion

        #region Private Implementation
        private IEnumerable<MigrationOptionRequestWrapper> CreateOptionRequests(
            IMigrationDisabler migrationDisabler)
        {
            foreach (var migrationMetadata in MigrationMetadataSource.MigrationMetadata)
            {
                // Migrations that cannot be disabled get no checkbox and keep their current state.
                if (!migrationMetadata.CanBeDisabled)
                {
                    continue;
                }

                // Checked means enabled, so the value is the inverse of the disabled flag. Saving
                // false calls SetDisabled(key, true).
                var request = new BoolRequest(
                    RequestText.AsIs(migrationMetadata.MigrationTitle),
                    !migrationDisabler.IsDisabled(migrationMetadata.MigrationKey))
                    .SaveValueTo(isEnabled => migrationDisabler.SetDisabled(migrationMetadata.MigrationKey, !isEnabled));

                var wrapper = new MigrationOptionRequestWrapper(request, migrationMetadata.MigrationKey);

                yield return wrapper;
            }
        }

        private IUserDataRequest SetupGroupBehavior(
            IUserDataRequest groupRequest,
            MigrationOptionRequestWrapper[] optionRequests)
        {
            // Core and master database migrations both count as item migrations for the
            // confirmation rule.
            var itemMigrations = optionRequests.Where(r =>
                r.MigrationKey == KnownMigrationKeys.CoreDbMigration ||
                r.MigrationKey == KnownMigrationKeys.MasterDbMigration).ToArray();

            // Stays null when metadata has no files migration that can be disabled.
            var filesMigration = optionRequests.FirstOrDefault(w => w.MigrationKey == KnownMigrationKeys.FilesMigration);

            // Validation fails with the NoOptionSelected text when every checkbox is unchecked,
            // including when there are no checkboxes at all.
            return groupRequest
                .WithValidation(
                    RequestText.Loc("Wizard_Steps_BasicParameters_NoOptionSelected"),
                    _ => optionRequests.Any(w => w.Request.IsChecked()))
                .WithPreSaveConfirmation(new ConditionalConfirmation(
                    RequestText.Loc("Wizard_Steps_BasicParameters_FileSystemIsNotMigrated"),
                    _ =>
                    {
                        // nothing to confirm if item or file migration options are missing
                        if (
                            itemMigrations.Length == 0 ||
                            filesMigration == null)
                        {
                            // Without both kinds of option the warning has no meaning.
                            return false;
                        }

                        // if migrations were not modifed
                        if (itemMigrations.ConcatSingle(filesMigration).All(w => !w.Request.IsModified()))
                        {
                            // If the user left these options untouched, the existing state is not
                            // questioned.
                            return false;
                        }

                        // Example: master checked, files unchecked, and master toggled by the user
                        // gives true, so the FileSystemIsNotMigrated confirmation is shown.
                        return !filesMigration.Request.IsChecked() &&
                               itemMigrations.Any(itemMigration => itemMigration.Request.IsChecked());
                    }));
        }
        #endregion

        #region Private Type: MigrationOptionRequestWrapper
        /// <summary>
        /// Pairs a checkbox with its migration key so SetupGroupBehavior can pick options by key.
        /// </summary>
        private class MigrationOptionRequestWrapper
        {
            public string MigrationKey { get; }

            public BoolRequest Request { get; }

            public MigrationOptionRequestWrapper(
                BoolRequest request, string migrationKey)
            {
                Request = request;
                MigrationKey = migrationKey;
            }
        }
        #endregion
    }
}
