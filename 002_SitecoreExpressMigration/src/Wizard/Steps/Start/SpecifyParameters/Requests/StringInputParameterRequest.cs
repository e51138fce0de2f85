/*
 * A free-text wizard parameter on the generic value request. Validators of type
 * IInputParameterValidator<string>, such as SqlConnectionStringValidator and
 * WebsiteDirectoryValidator, fit it.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class StringInputParameterRequest : InputParameterRequestBaseWithValue<string>
  {
    /// <summary>
    /// A null default matches the initial field value, so no ErrorsChanged event is raised.
    /// </summary>
    public StringInputParameterRequest([NotNull] string caption, [CanBeNull] string defaultValue, [NotNull] Action<string, Migration> valueExporter, [CanBeNull] IInputParameterValidator<string> validator)
        : base(caption, defaultValue, valueExporter, validator)
    {
    }
  }
}
