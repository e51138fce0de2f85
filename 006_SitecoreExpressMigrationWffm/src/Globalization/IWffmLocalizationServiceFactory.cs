/*
 * Builds a localization service from the parent service passed in.
 */
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wffm.Globalization
{
    public interface IWffmLocalizationServiceFactory
    {
        ILocalizationService Create(ILocalizationService parent);
    }
}
