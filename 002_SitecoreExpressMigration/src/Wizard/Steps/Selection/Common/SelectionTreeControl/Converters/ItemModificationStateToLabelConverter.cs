/*
 * Turns a selection tree node's modification state into a localized label for one-way WPF
 * bindings. XAML builds it through the parameterless constructor, which takes the localization
 * service from the service locator, while other code can pass a service in directly. Convert
 * asserts that the value is non-null, unboxes it as SelectionTreeNodeModification, and looks up a
 * fixed resource key for Modified, New or Deleted.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common.SelectionTreeControl.Converters
{
  public class ItemModificationStateToLabelConverter : IValueConverter
  {
    private readonly ILocalizationService localizationService;

    /// <summary>
    /// Runtime wiring for XAML, which creates a converter only through a parameterless constructor.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public ItemModificationStateToLabelConverter() : this(ServiceLocator.LocalizationService)
    {
    }

    public ItemModificationStateToLabelConverter(ILocalizationService localizationService)
    {
      Assert.ArgumentNotNull(localizationService, nameof(localizationService));

      this.localizationService = localizationService;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Assert.ArgumentNotNull(value, nameof(value));

      var mod = (SelectionTreeNodeModification) value;
      switch (mod)
      {
        case SelectionTreeNodeModification.Modified:
          return localizationService.TranslateByKey("Wizard_Steps_Select_ModificationState_Modified");

        case SelectionTreeNodeModification.New:
          return localizationService.TranslateByKey("Wizard_Steps_Select_ModificationState_New");

        case SelectionTreeNodeModification.Deleted:
          return localizationService.TranslateByKey("Wizard_Steps_Select_ModificationState_Deleted");
      }

      // Any other state gets an empty label instead of a translated one, so those nodes show no
      // text.
      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
