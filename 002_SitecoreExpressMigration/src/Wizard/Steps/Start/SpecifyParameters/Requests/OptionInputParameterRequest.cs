/*
 * A choice parameter whose value is picked from a fixed list of objects, built on the generic
 * value request with T as object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class OptionInputParameterRequest : InputParameterRequestBaseWithValue<object>
  {
    [NotNull]
    public IEnumerable<object> Options { get; }

    public OptionInputParameterRequest([NotNull] string caption, [NotNull] IEnumerable<object> options, [CanBeNull] object defaultValue, [NotNull] Action<object, Migration> valueExporter, [CanBeNull] IInputParameterValidator<object> validator)
        : base(caption, defaultValue, valueExporter, validator)
    {
      Assert.ArgumentNotNull(options, nameof(options));

      // The options are copied into an array so later changes to the source sequence do not alter
      // them. The default value is not checked against the options.
      Options = options.ToArray();
    }
  }
}
