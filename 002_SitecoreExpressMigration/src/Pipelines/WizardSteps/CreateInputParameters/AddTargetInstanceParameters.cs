/*
 * Builds the wizard's target-instance input group the same way the source step does, but from the
 * migration's TargetInstanceInfo and the list of supported target versions. It creates text
 * requests for the website folder and the core and master connection strings, plus a version
 * option. Each is seeded with the stored value, validated, and given a callback that writes the
 * entered value into a migration's TargetInstanceInfo. The four requests are wrapped in one group
 * with the target caption and appended to args.Result.
 */
using System;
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
	public class AddTargetInstanceParameters : IPipelineProcessor<CreateInputParametersArgs>
	{
		[NotNull]
		protected IInstanceVersionsService InstanceVersionsService { get; }

		[NotNull]
		protected ILocalizationService LocalizationService { get; }

		/// <summary>
		/// Resolves the localization service from ServiceLocator; the null checks happen in the
		/// chained constructor.
		/// </summary>
		public AddTargetInstanceParameters(
			[NotNull] IInstanceVersionsService instanceVersionsService)
			: this(ServiceLocator.LocalizationService, instanceVersionsService)
		{
		}

		public AddTargetInstanceParameters(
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
			// Stops early if TargetInstanceInfo is missing, because every initial value below is
			// read from it.
			Assert.PipelineArgsMemberIsNotNull(args.Migration.TargetInstanceInfo, nameof(args.Migration.TargetInstanceInfo));

			var targetInstanceInfo = args.Migration.TargetInstanceInfo;

			var targetWebsiteFolderParameter = new StringInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyWebsiteFolderInput),
				targetInstanceInfo.WebsiteFolder,
				(value, migration) => migration.TargetInstanceInfo.WebsiteFolder = value,
				new WebsiteDirectoryValidator());

			var targetCoreDbConnectionString = new StringInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyCoreDbConnectionStringInput),
				targetInstanceInfo.CoreConnectionString,
				(value, migration) => migration.TargetInstanceInfo.CoreConnectionString = value,
				new SqlConnectionStringValidator(true));

			var targetMasterDbConnectionString = new StringInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyMasterDbConnectionStringInput),
				targetInstanceInfo.MasterConnectionString,
				(value, migration) => migration.TargetInstanceInfo.MasterConnectionString = value,
				new SqlConnectionStringValidator(true));

			// Options come from the target-specific list of versions, not the source one.
			var supportedInstanceVersions = InstanceVersionsService.GetSupportedTargetVersions();
			// A null or empty stored key means nothing is preselected; otherwise the key is parsed
			// back into an InstanceVersion.
			var selectedInstanceVersion = targetInstanceInfo.Version.IsNullOrEmpty()
				? null
				: InstanceVersion.ParseByPersistentKey(targetInstanceInfo.Version);

			var targetInstanceVersionParameter = new OptionInputParameterRequest(
				LocalizationService.TranslateByKey(args.TranslationKeyVersionInput),
				supportedInstanceVersions,
				selectedInstanceVersion,
				(value, migration) =>
				{
					string persistentKey = null;

					if (value is InstanceVersion instanceVersion)
					{
						persistentKey = instanceVersion.GetPersistentKey();
					}

					// Only the target version is written here; unlike the source step,
					// EtalonInstanceInfo is left untouched. A value that is not an InstanceVersion
					// stores null.
					migration.TargetInstanceInfo.Version = persistentKey;
				}, new ComboBoxValueIsNotNull());

			var targetInstanceGroup = new GroupParametersRequest(
				LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Input_Caption_TargetInstance"),
				new IUserInputRequest[]
				{
					targetWebsiteFolderParameter,
					targetCoreDbConnectionString,
					targetMasterDbConnectionString,
					targetInstanceVersionParameter,
				});

			args.Result.Add(targetInstanceGroup);
		}
	}
}
