/*
 * Accepts a path only if it names an existing Sitecore website folder: the directory must exist
 * and hold web.config, an App_config folder and bin\Sitecore.Kernel.dll. The checks run in order
 * through Assert. Validate turns any exception into one localized error while logging the specific
 * reason with the path.
 */
using System;
using System.IO;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Start.SpecifyParameters.Validation
{
  public class WebsiteDirectoryValidator : IInputParameterValidator<string>
  {
    [NotNull]
    private ILogger Logger { get; }
    [NotNull]
    private string ValidationErrorMessage { get; }

    private const string LogTag = "User input validation";

    public WebsiteDirectoryValidator()
        : this(ServiceLocator.LocalizationService, ServiceLocator.Logger)
    {
    }

    public WebsiteDirectoryValidator([NotNull] ILocalizationService localizationService, [NotNull] ILogger logger)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));
      Assert.ArgumentNotNull(logger, nameof(logger));

      Logger = logger;
      // The message is translated once here, so every failure shows the same text whichever check
      // failed.
      ValidationErrorMessage = localizationService.TranslateByKey("Wizard_Steps_StartSpecifyParameters_Error_DirectoryIsInaccessible");
    }

    public InputValidationResult Validate(string value)
    {
      try
      {
        Assert.IsNotNullOrEmpty(value, "Directory path should not be empty.");
        Assert.IsTrue(Directory.Exists(value), "Directory doesn't exist.");
        EnsureControlFilesPresent(value);
        return InputValidationResult.Valid();
      }
      catch (Exception ex)
      {
        // The log gets the raw path and the exception detail that the returned message leaves out.
        Logger.WarnTagged(LogTag, $"Specified directory path is invalid. Path: '{value}'.", ex);
        return InputValidationResult.Error(ValidationErrorMessage);
      }
    }

    private void EnsureControlFilesPresent([NotNull] string basePath)
    {
      // Paths are relative to basePath, so D:\Site gives D:\Site\web.config, D:\Site\App_config
      // and D:\Site\bin\Sitecore.Kernel.dll.
      AssertFileExists("web.config", basePath);
      AssertDirectoryExist("App_config", basePath);
      AssertFileExists(@"bin\Sitecore.Kernel.dll", basePath);
    }

    private static void AssertDirectoryExist([NotNull] string dirPath, [NotNull] string basePath)
    {
      var fullPath = Path.Combine(basePath, dirPath);
      // A file named App_config fails this check, since only a directory counts.
      Assert.IsTrue(Directory.Exists(fullPath), p => $"Control directory doesn't exist. Path: {p}", fullPath);
    }

    private static void AssertFileExists([NotNull] string filePath, [NotNull] string basePath)
    {
      var fullPath = Path.Combine(basePath, filePath);
      Assert.IsTrue(File.Exists(fullPath), p => $"Control file doesn't exist. Path: {p}", fullPath);
    }
  }
}
