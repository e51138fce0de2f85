using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl.Converters
{
  public class OperationResultToLabelConverter : IValueConverter
  {
    private readonly ILocalizationService localizationService;

    /// <summary>
    /// Runtime wiring for XAML, which creates a converter only through a parameterless constructor.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public OperationResultToLabelConverter() : this(ServiceLocator.LocalizationService)
    {
    }

    public OperationResultToLabelConverter(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.localizationService = localizationService;
    }

    /// <summary>
    /// Any value other than Failed or Migrated, including new enum members, is shown as not
    /// migrated. A null value fails the assertion rather than falling through to the default label.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Assert.ArgumentNotNull(value, nameof(value));

      var enumVal = (OperationResult) value;
      switch (enumVal)
      {
        case OperationResult.Failed:
          return localizationService.TranslateByKey("Wizard_Steps_Select_MigrationStatus_Failed");
        
        case OperationResult.Migrated:
          return localizationService.TranslateByKey("Wizard_Steps_Select_MigrationStatus_Migrated");
        
        default:
          return localizationService.TranslateByKey("Wizard_Steps_Select_MigrationStatus_NotMigrated");
      }
    }

    /// <summary>
    /// The converter works one way only, for display.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
