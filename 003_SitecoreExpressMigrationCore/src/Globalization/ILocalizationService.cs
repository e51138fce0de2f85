namespace Sitecore.ExpressMigration.Core.Globalization
{
    /// <summary>
    /// Looks up translated text by key.
    /// </summary>
    public interface ILocalizationService
    {
        /// <summary>
        /// Returns a service that uses the given reader's translations.
        /// </summary>
        ILocalizationService CreateScopedService(ITranslationsReader translationsReader);

        /// <summary>
        /// Translates a specified <paramref name="key"/> string.
        /// </summary>
        /// <param name="key">A string that is to be translated into another language.</param>
        /// <returns>A specified <paramref name="key"/> in another language.</returns>
        string TranslateByKey(string key);

        /// <summary>
        /// Tries to translate a specified <paramref name="key"/> string.
        /// </summary>
        /// <param name="key">A string that is to be translated into another language.</param>
        /// <param name="result">When this method returns, contains the translated string if <paramref name="key"/> is found in the dictionary, or the key itself if a translation does not exist.</param>
        /// <returns>Returns <c>true</c> if the <paramref name="key"/> is found; otherwise, <c>false</c>.</returns>
        bool TryTranslateByKey(string key, out string result);
    }
}
