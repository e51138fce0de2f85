/*
 * Selects the "OptionRequestTemplate" resource for any OptionRequest<T> item and returns null for
 * other items, so default template selection applies to them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests.ValueRequests;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.UI
{
    [ExcludeFromCodeCoverage]
    public class OptionRequestSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var itemType = item?.GetType();

            // Comparing generic type definitions matches OptionRequest<T> for every T.
            if (itemType?.IsGenericType == true && itemType.GetGenericTypeDefinition() == typeof(OptionRequest<>))
            {
                // The container must be a FrameworkElement; FindResource throws if no resource has
                // this key.
                return (DataTemplate) ((FrameworkElement) container).FindResource("OptionRequestTemplate");
            }

            return null;
        }
    }
}
