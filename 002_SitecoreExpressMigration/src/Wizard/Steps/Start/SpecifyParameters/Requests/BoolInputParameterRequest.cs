/*
 * A yes-or-no wizard parameter that takes all its value tracking, validation and export from
 * InputParameterRequestBaseWithValue, with T fixed to bool.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class BoolInputParameterRequest : InputParameterRequestBaseWithValue<bool>
  {
    /// <summary>
    /// A false default matches the field's initial value, so the base setter returns early without
    /// raising ErrorsChanged.
    /// </summary>
    public BoolInputParameterRequest([NotNull] string caption, bool defaultValue, [NotNull] Action<bool, Migration> valueExporter, [CanBeNull] IInputParameterValidator<bool> validator)
        : base(caption, defaultValue, valueExporter, validator)
    {
    }
  }
}
