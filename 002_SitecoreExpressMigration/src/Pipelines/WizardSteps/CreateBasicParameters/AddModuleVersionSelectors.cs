/*
 * Builds one version-selection entry per module plugin for the basic-parameters wizard step and
 * stores the entries as a group in the pipeline args. Process runs only when no module request
 * exists yet, and it needs the source and target version requests to be set. Each entry derives
 * the module's supported versions from the chosen source and target versions as they change, and
 * locks the module off when either side has none. Values the user selects are written back to the
 * migration's per-module data when the group is saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Sitecore.ExpressMigration.Common;
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Plugin;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Groups;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Pipelines.WizardSteps.CreateBasicParameters
{
  public class AddModuleVersionSelectors : IPipelineProcessor<CreateBasicParametersArgs>
  {
    private ICommonRequestValidators CommonValidators { get; }
    private IPluginManager PluginManager { get; }

    [ExcludeFromCodeCoverage]
    public AddModuleVersionSelectors( IPluginManager pluginManager )
      : this( pluginManager, new CommonRequestValidators() ) {}

    /// <summary>
    /// The injectable overload; the other constructor supplies default validators.
    /// </summary>
    public AddModuleVersionSelectors( IPluginManager pluginManager, ICommonRequestValidators commonValidators )
    {
      Assert.ArgumentNotNull( pluginManager, "pluginManager" );
      Assert.ArgumentNotNull( commonValidators, "commonValidators" );

      PluginManager = pluginManager;
      CommonValidators = commonValidators;
    }

    public virtual void Process( CreateBasicParametersArgs args )
    {
      // Leaves an existing modules request in place, so running this processor again does not
      // rebuild or replace it.
      if ( args.ModulesRequest != null )
        return;

      Assert.PipelineArgsMemberIsNotNull( args.SourceVersionRequest, "SourceVersionRequest" );
      Assert.PipelineArgsMemberIsNotNull( args.TargetVersionRequest, "TargetVersionRequest" );

      var sourceVersionValue = args.SourceVersionRequest.ValueMut;
      var targetVersionValue = args.TargetVersionRequest.ValueMut;

      var requestGroup = new VirtualGroup();
      // One entry is added for each plugin, in the order AllPlugins yields them.
      foreach ( var plugin in PluginManager.AllPlugins )
      {
        requestGroup.Add( BuildModuleRequestEntry( plugin, args.Migration, sourceVersionValue, targetVersionValue ) );
      }
      args.ModulesRequest = requestGroup;
    }

    private IUserDataRequest BuildModuleRequestEntry( IModulePlugin plugin, Migration migration, MutableProperty<SitecoreVersion> sourceVersionValue, MutableProperty<SitecoreVersion> targetVersionValue )
    {
      // A module with no stored data starts from a fresh record, which OnSave later adds to the
      // migration.
      var moduleData = migration.ModuleData.GetValueOrNull( plugin.Key ) ?? new ModulePersistentMigrationData();
      IReadOnlyCollection<SitecoreVersion> emptyVersions = new SitecoreVersion[ 0 ];

      // Publish shares one computation of the supported versions among all subscribers below;
      // nothing flows until Connect is called at the end.
      var sourceVersions = sourceVersionValue.Select( ver => ver != null ? plugin.GetSupportedSourceVersions( ver ) : emptyVersions ).Publish();
      var targetVersions = targetVersionValue.Select( ver => ver != null ? plugin.GetSupportedTargetVersion( ver ) : emptyVersions ).Publish();

      // True when either list is empty, e.g. source yields one version and target yields none;
      // DistinctUntilChanged emits only when this flag flips.
      var isNoVersionsMut = Observable.CombineLatest( sourceVersions, targetVersions ).Select( verList => verList.Any( v => v.Count == 0 ) ).DistinctUntilChanged();

      // When either side has no versions, both option lists are emptied, so a lone source option
      // is not shown without a matching target.
      var sourceVersionsForReal = sourceVersions.CombineLatest( isNoVersionsMut, ( values, noVer ) => noVer ? emptyVersions : values );
      var targetVersionsForReal = targetVersions.CombineLatest( isNoVersionsMut, ( values, noVer ) => noVer ? emptyVersions : values );

      // Earlier selections are restored from the stored version strings as initial option values.
      var sourceVersionPrev = SitecoreVersion.ParseIfPresent( moduleData.SourceVersion );
      var targetVersionPrev = SitecoreVersion.ParseIfPresent( moduleData.TargetVersion );

      // The toggle is read-only while no versions exist; the inner option requests are visible
      // only when the toggle is checked, and each must have a chosen option to validate.
      new ToggleGroupWithLabel( RequestText.LocFormatted( "Wizard_Steps_BasicParameters_ModuleTitleTemplate", plugin.Title ), moduleData.IsMigrationEnabled )
        .ToVar( out var moduleGroup ).WithBehaviorReadOnly( isNoVersionsMut ).WithInner(
          new LabelBlock( RequestText.Loc( "Wizard_Steps_BasicParameters_NoCompatibleModuleVersion" ) ).WithBehaviorIsVisible( isNoVersionsMut, Visibility.Collapsed ),
          new VirtualGroup().WithBehaviorIsVisible( isNoVersionsMut.Select( v => !v ), Visibility.Collapsed ).WithInner(
            new LabelBlock( RequestText.Loc( "Wizard_Steps_BasicParameters_ModuleIsNotMigrated" ) ).WithBehaviorIsVisible( moduleGroup.IsCheckedMut.Select( v => !v ), Visibility.Collapsed ),
            new VirtualGroup().WithBehaviorIsVisible( moduleGroup.IsCheckedMut, Visibility.Collapsed ).WithInner(
              new OptionRequest<SitecoreVersion>( RequestText.Loc( "Wizard_Steps_BasicParameters_SourceModuleVersion" ), sourceVersionsForReal, sourceVersionPrev ).WithValidator( CommonValidators.OptionShouldBeChosen() )
                .SaveValueTo( ver => moduleData.SourceVersion = ver?.ToString() ),
              new OptionRequest<SitecoreVersion>( RequestText.Loc( "Wizard_Steps_BasicParameters_TargetModuleVersion" ), targetVersionsForReal, targetVersionPrev ).WithValidator( CommonValidators.OptionShouldBeChosen() )
                .SaveValueTo( ver => moduleData.TargetVersion = ver?.ToString() )
            )
          )
        ).WithIsModifiedOverride( _ => moduleGroup.IsModified() || moduleGroup.IsChecked() ? (bool?) null : false )
          .SaveValueTo( isModuleChecked => moduleData.IsMigrationEnabled = isModuleChecked )
          .OnSave( _ => migration.ModuleData[ plugin.Key ] = moduleData );

      // if no appropriate versions found, then the module is checked off
      isNoVersionsMut.Where( isNoVer => isNoVer ).Subscribe( _ => moduleGroup.IsCheckedMut.Value = false );

      // Connecting after every subscription is attached ensures none of them misses the first
      // version lists.
      sourceVersions.Connect();
      targetVersions.Connect();

      return moduleGroup;
    }
  }
}
