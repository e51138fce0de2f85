/*
 * Builds the wizard's source-instance input group. It reads the migration's current
 * SourceInstanceInfo and creates four requests: text requests for the website folder and for the
 * core and master connection strings, and an option request for the version. Each request is
 * seeded with the stored value, carries a validator, and has a callback that writes an entered
 * value back into a migration. The four are then appended to args.Result as one captioned group.
 * Captions are translated from keys the args supply, so the target-instance step can reuse the
 * same keys. The version is stored as a persistent key string and is converted to and from
 * InstanceVersion at both ends.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateInputParameters
{
	[PipelineProcessor]
	public class AddSourceInstanceParameters : IPipelineProcessor<CreateInputParametersArgs>
	{
		protected IInstanceVersionsService InstanceVersionsService { get; }

		[NotNull]
		protected ILocalizationService LocalizationService { get; }

		/// <summary>
		/// Takes the localization service from ServiceLocator and defers to the two-argument
		/// constructor, where both services are null-checked.
		/// </summary>
		public AddSourceInstanceParameters(
			[NotNull] IInstanceVersionsService instanceVersionsService)
			: this(ServiceLocator.LocalizationService, instanceVersionsService)
		{
		}

		public AddSourceInstanceParameters(
			[NotNull] ILocalizationService localizationService,
			[NotNull] IInstanceVersionsService instanceVersionsService)
		{
			Assert.ArgumentNotNull(localizationService, nameof(localizationService));
			Assert.ArgumentNotNull(instanceVersionsService, nameof(instanceVersionsService));

			LocalizationService = localizationService;
			InstanceVersionsService = instanceVersionsService;
		}

		public virtual void Process([NotNull] CreateInputParametersArgs args)
		{
			// Stops before any request is built if the migration has no SourceInstanceInfo, since
			// every initial value below is read from it.
			Assert.PipelineArgsMemberIsNotNull(args.Migration.SourceInstanceInfo, nameof(args.Migration.SourceInstanceInfo));

			var sourceInstanceInfo = args.Migration.SourceInstanceInfo;

			var sourceWebsiteFolderParameter = new StringInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyWebsiteFolderInput),
				sourceInstanceInfo.WebsiteFolder,
				(value, migration) => migration.SourceInstanceInfo.WebsiteFolder = value,
				new WebsiteDirectoryValidator());

			var sourceCoreDbConnectionString = new StringInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyCoreDbConnectionStringInput),
				sourceInstanceInfo.CoreConnectionString,
				(value, migration) => migration.SourceInstanceInfo.CoreConnectionString = value,
				new SqlConnectionStringValidator(true));

			var sourceMasterDbConnectionString = new StringInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyMasterDbConnectionStringInput),
				sourceInstanceInfo.MasterConnectionString,
				(value, migration) => migration.SourceInstanceInfo.MasterConnectionString = value,
				new SqlConnectionStringValidator(true));

			var supportedInstanceVersions = InstanceVersionsService.GetSupportedSourceVersions();
			// A null or empty stored version leaves the option unselected. Otherwise the key is
			// parsed back into an InstanceVersion, the same form that GetPersistentKey turns into
			// a key in the callback below.
			var selectedInstanceVersion = sourceInstanceInfo.Version.IsNullOrEmpty()
				? null
				: InstanceVersion.ParseByPersistentKey(sourceInstanceInfo.Version);

			var sourceInstanceVersionParameter = new OptionInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyVersionInput),
				supportedInstanceVersions,
				selectedInstanceVersion,
				(value, migration) =>
				{
					string persistentKey = null;

					// Any value that is not an InstanceVersion, such as null, sets the stored
					// version to null rather than keeping the old key.
					if (value is InstanceVersion instanceVersion)
					{
						persistentKey = instanceVersion.GetPersistentKey();
					}

					migration.SourceInstanceInfo.Version = persistentKey;
					// The chosen source version is also written to EtalonInstanceInfo, so after
					// this callback both hold the same key.
					migration.EtalonInstanceInfo.Version = persistentKey;
				}, new ComboBoxValueIsNotNull());

			var sourceInstanceGroup = new GroupParametersRequest(
				LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Input_Caption_SourceInstance"),
				new IUserInputRequest[]
				{
					sourceWebsiteFolderParameter,
					sourceCoreDbConnectionString,
					sourceMasterDbConnectionString,
					sourceInstanceVersionParameter,
				});

			args.Result.Add(sourceInstanceGroup);
		}
	}
}
