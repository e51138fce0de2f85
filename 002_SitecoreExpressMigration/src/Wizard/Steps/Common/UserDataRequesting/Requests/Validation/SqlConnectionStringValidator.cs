/*
 * Validates a connection string by actually opening a connection built by the injected factory;
 * any failure becomes an invalid result with a localizable message. Visitors reach it to localize
 * that message and to supply an optional logger. Subclasses can rewrite the string before use and
 * change how the connection is tested.
 */
using System;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation
{
  public class SqlConnectionStringValidator
    : ValueRequestValidatorBase<string>, ILocalizableEntity, ILoggerConsumer, IRequestVisitorAcceptor
  {
    private const string LogTag = "User input validation";

    public SqlConnectionStringValidator(IDbConnectionFactory connectionFactory, bool required,
      IRequestText errorText)
    {
      Assert.ArgumentNotNull(connectionFactory, nameof(connectionFactory));
      Assert.ArgumentNotNull(errorText, nameof(errorText));

      ConnectionFactory = connectionFactory;
      Required = required;
      InvalidConnectionStringText = errorText;
    }

    public bool Required { get; }

    private IDbConnectionFactory ConnectionFactory { get; }

    private IRequestText InvalidConnectionStringText { get; }

    private ILogger Logger { get; set; }

    public void AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitLocalizableEntity(this);
      visitor.VisitLoggerConsumer(this);
    }

    public void Localize(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      InvalidConnectionStringText.Localize(localizationService);
    }

    public void SetupLogger(ILogger logger)
    {
      Assert.ArgumentNotNull(logger, nameof(logger));

      Logger = logger;
    }

    protected virtual string AdjustConnectionString(string value) => value;

    protected virtual void ValidateConnection(System.Data.IDbConnection connection) => connection.Open();

    protected override ValidationResult ValidateValue(string value)
    {
      try
      {
        // An empty value is valid only when the string is not required. The assertion sits inside
        // the try, so if it throws, the catch turns it into the invalid-text result.
        if (value.IsNullOrEmpty())
        {
          Assert.IsTrue(!Required, "Connection string should not be empty because it's required.");
          return ValidationResult.ValidResult;
        }

        value = AdjustConnectionString(value);

        // The connection is disposed whether or not opening succeeds.
        using (var connection = ConnectionFactory.CreateConnection(value))
        {
          ValidateConnection(connection);
        }

        return ValidationResult.ValidResult;
      }
      catch (Exception ex)
      {
        Logger?.WarnTagged(LogTag, $"Specified connection string is invalid. Factory type: '{ConnectionFactory.GetType().FullName}'", ex);
        return new ValidationResult(false, InvalidConnectionStringText.GetText());
      }
    }
  }
}
