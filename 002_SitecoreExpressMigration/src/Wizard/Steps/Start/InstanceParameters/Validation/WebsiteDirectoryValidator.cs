/*
 * Checks that a user-entered string names a directory that looks like a website root. The path
 * must be non-empty and exist, and it must contain web.config, bin\Sitecore.Kernel.dll and an
 * App_config directory. Every check goes through the injected file system. Any failure is logged
 * as a warning, if a logger has been supplied, and reported to the user as one localized message.
 * A request visitor supplies localization and the logger through AcceptVisitor.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters.Validation
{
  using System;
  using System.IO.Abstractions;
  using System.Windows.Controls;

  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.Globalization;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Validation;
  using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.Visiting;

  public class WebsiteDirectoryValidator : ValueRequestValidatorBase<string>, ILocalizableEntity, ILoggerConsumer, IRequestVisitorAcceptor
  {
    #region Constants

    private const string LogTag = "User input validation";

    #endregion

    #region Constructors and Destructors

    public WebsiteDirectoryValidator([NotNull] IFileSystem fileSystem)
    {
      Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));

      this.FileSystem = fileSystem;

      // The message is created from a localization key; Localize later passes the localization
      // service to it before GetText is used.
      this.ValidationErrorMessageText = RequestText.Loc("Wizard_Steps_InstanceParameters_Error_WebsiteIsInaccessible");
    }

    #endregion

    #region Properties

    private IFileSystem FileSystem { get; }

    /// <summary>
    /// Stays null until SetupLogger is called, which is why ValidateValue logs through a
    /// null-conditional call.
    /// </summary>
    private ILogger Logger { get; set; }

    private IRequestText ValidationErrorMessageText { get; }

    #endregion

    #region Public Methods and Operators

    /// <summary>
    /// Both visits happen on each accept: one lets the visitor localize the error message, the
    /// other lets it inject the logger.
    /// </summary>
    public void AcceptVisitor(IUserRequestVisitor visitor)
    {
      Assert.ArgumentNotNull(visitor, nameof(visitor));

      visitor.VisitLocalizableEntity(this);
      visitor.VisitLoggerConsumer(this);
    }

    public void Localize(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.ValidationErrorMessageText.Localize(localizationService);
    }

    public void SetupLogger(ILogger logger)
    {
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.Logger = logger;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Any exception from the checks below is caught. The detailed reason goes only to the log, and
    /// the user sees the same message for an empty path, a missing directory or a missing control
    /// file.
    /// </summary>
    protected override ValidationResult ValidateValue(string value)
    {
      try
      {
        Assert.IsNotNullOrEmpty(value, "Directory path should not be empty.");

        var isDirectoryExists = this.FileSystem.Directory.Exists(value);
        Assert.IsTrue(isDirectoryExists, "Directory doesn't exist.");

        this.EnsureControlFilesPresent(value);

        return ValidationResult.ValidResult;
      }
      catch (Exception e)
      {
        this.Logger?.WarnTagged(LogTag, $"Specified directory path is invalid. Path: '{value}'.", e);

        return new ValidationResult(false, this.ValidationErrorMessageText.GetText());
      }
    }

    private void AssertDirectoryExist(string dirPath, string basePath)
    {
      // For example, basePath C:\site and dirPath App_config combine to C:\site\App_config.
      var fullPath = this.FileSystem.Path.Combine(basePath, dirPath);
      var exists = this.FileSystem.Directory.Exists(fullPath);
      Assert.IsTrue(exists, p => $"Control directory doesn't exist. Path: {p}", fullPath);
    }

    private void AssertFileExists(string filePath, string basePath)
    {
      string fullPath = this.FileSystem.Path.Combine(basePath, filePath);
      bool exists = this.FileSystem.File.Exists(fullPath);
      Assert.IsTrue(exists, p => $"Control file doesn't exist. Path: {p}", fullPath);
    }

    /// <summary>
    /// The required items are given relative to basePath. For example, with C:\site the library is
    /// looked up at C:\site\bin\Sitecore.Kernel.dll.
    /// </summary>
    private void EnsureControlFilesPresent(string basePath)
    {
      this.AssertFileExists("web.config", basePath);
      this.AssertFileExists(@"bin\Sitecore.Kernel.dll", basePath);
      this.AssertDirectoryExist("App_config", basePath);
    }

    #endregion
  }
}
