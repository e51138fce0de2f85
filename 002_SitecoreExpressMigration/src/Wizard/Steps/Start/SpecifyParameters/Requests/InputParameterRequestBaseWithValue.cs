/*
 * The generic core of a wizard input holds a typed value, reports errors for it to bindings
 * through INotifyDataErrorInfo, and passes the value to an export delegate. Changing Value clears
 * the error, while ValidateAndSetError runs the optional validator to set or clear it. Both raise
 * ErrorsChanged naming Value. Export does not look at HasErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Requests
{
  using Migration = global::Sitecore.ExpressMigration.Core.LocalStorage.Migrations.Migration;

  public class InputParameterRequestBaseWithValue<T> : InputParameterRequestBase, INotifyDataErrorInfo, IValidatedInputParameter
  {
    private T value;

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    public bool HasErrors { get; private set; }
    public bool IsValid => !HasErrors;

    [CanBeNull]
    public T Value
    {
      get { return value; }
      set
      {
        // Assigning an equal value does nothing, so an existing error stays until the value
        // actually changes or validation runs again.
        if (EqualityComparer<T>.Default.Equals(this.value, value))
          return;

        this.value = value;
        // A change clears the error without revalidating, so the new value counts as valid until
        // ValidateAndSetError is called.
        ResetValueError();
      }
    }

    protected string ErrorMessage { get; set; }
    [CanBeNull]
    private IInputParameterValidator<T> ParameterValidator { get; }
    [NotNull]
    private Action<T, Migration> ValueExporter { get; }

    protected InputParameterRequestBaseWithValue([NotNull] string caption, T defaultValue, [NotNull] Action<T, Migration> valueExporter, [CanBeNull]IInputParameterValidator<T> validator = null)
        : base(caption)
    {
      Assert.ArgumentNotNull(valueExporter, nameof(valueExporter));

      Value = defaultValue;
      ValueExporter = valueExporter;
      ParameterValidator = validator;
    }

    public override void ExportValueToMigration(Migration migration)
    {
      ValueExporter(Value, migration);
    }

    public IEnumerable GetErrors(string propertyName)
    {
      // ErrorMessage is shown only while HasErrors is true, because clearing the error leaves the
      // old message in place.
      if (propertyName.EqualsOrdinalIgnoreCase(nameof(Value)) && HasErrors)
        return ErrorMessage.ToEnumerable();

      return Enumerable.Empty<string>();
    }

    public void ValidateAndSetError()
    {
      // With no validator, the error state is left exactly as it was.
      if (ParameterValidator == null)
        return;

      var result = ParameterValidator.Validate(Value);
      if (result.IsValid)
      {
        ResetValueError();
        return;
      }

      SetValueError(result.ErrorMessage);
    }

    private void ResetValueError()
    {
      HasErrors = false;
      ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
    }

    private void SetValueError([NotNull] string errorString)
    {
      HasErrors = true;
      ErrorMessage = errorString;
      ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(Value)));
    }
  }
}
