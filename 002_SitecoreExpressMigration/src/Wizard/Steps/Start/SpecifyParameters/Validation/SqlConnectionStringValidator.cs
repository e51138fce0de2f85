/*
 * Checks a SQL Server connection string by actually opening a connection, turning every failure
 * into a localized error result and a logged warning. Empty input passes unless the validator was
 * built as required.
 */
using System;
using System.Data.SqlClient;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation
{
  public class SqlConnectionStringValidator : IInputParameterValidator<string>
  {
    private bool Required { get; }

    [NotNull]
    private ILocalizationService LocalizationService { get; }
    [NotNull]
    private ILogger Logger { get; }

    public SqlConnectionStringValidator(bool required)
        : this(required, ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    public SqlConnectionStringValidator(bool required, [NotNull] ILocalizationService localizationService, [NotNull] ILogger logger)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      Required = required;
      LocalizationService = localizationService;
      Logger = logger;
    }

    public InputValidationResult Validate(string value)
    {
      try
      {
        if (value.IsNullOrEmpty())
        {
          // If this assert throws for a required parameter, the catch below returns the generic
          // invalid-string message, and the empty-specific text reaches only the log.
          Assert.IsTrue(!Required, LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Error_ConnectionStringShouldNotBeEmpty"));
          return InputValidationResult.Valid();
        }

        using (var connection = new SqlConnection(value))
        {
          // A live open catches bad syntax, unreachable servers and rejected logins alike. It can
          // block until the connection timeout, and the using block closes the connection right
          // away.
          connection.Open();
        }
        return InputValidationResult.Valid();
      }
      catch (Exception ex)
      {
        Logger.Warn("Specified connection string is invalid.", ex);
        return InputValidationResult.Error(LocalizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Error_ConnectionStringIsInvalid"));
      }
    }
  }
}
