/*
 * Returns translations as a string-to-string dictionary. ILocalizationService.CreateScopedService
 * takes such a reader.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Globalization
{
    public interface ITranslationsReader
    {
        IDictionary<string, string> GetTranslations();
    }
}
