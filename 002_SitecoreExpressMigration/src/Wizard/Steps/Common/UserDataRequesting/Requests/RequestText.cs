/*
 * Factory methods for request texts. Each one wraps a text getter and a localize callback in a
 * DelegatingRequestText. AsIs and the Loc overload with an explicit service fix their text at
 * creation, and their Localize does nothing. Loc and LocFormatted keep a captured variable that
 * Localize fills from the service passed in. Until Localize runs, their GetText returns the raw
 * key.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wizard.Steps.Common.UserDataRequesting.Requests
{
    public static class RequestText
    {
        #region Methods
        public static IRequestText AsIs(string text)
        {
            Assert.ArgumentNotNullOrEmpty(text, nameof(text));

            return new DelegatingRequestText(
                () => text,
                _ => { });
        }

        public static IRequestText Loc(string localizationKey)
        {
            Assert.ArgumentNotNullOrEmpty(localizationKey, nameof(localizationKey));
            // Starts as the key, so text read before localization shows the key itself.
            string translatedText = localizationKey;

            return new DelegatingRequestText(
                () => translatedText,
                locService => { translatedText = locService.TranslateByKey(localizationKey); });
        }

        public static IRequestText Loc(string localizationKey, ILocalizationService explicitLocalizationService)
        {
            Assert.ArgumentNotNullOrEmpty(localizationKey, nameof(localizationKey));
            Assert.ArgumentNotNull(explicitLocalizationService, nameof(explicitLocalizationService));

            // Translated eagerly with the given service, so a later Localize call has nothing to
            // do.
            string translatedText = explicitLocalizationService.TranslateByKey(localizationKey);

            return new DelegatingRequestText(
                () => translatedText,
                _ => { });
        }

        /// <summary>
        /// The args are captured and FormatWith applies them on each GetText call, not at creation.
        /// </summary>
        public static IRequestText LocFormatted(string formatLocKey, params object[] args)
        {
            Assert.ArgumentNotNullOrEmpty(formatLocKey, nameof(formatLocKey));

            string translatedFormat = null;

            // Before Localize, translatedFormat is null, so the unformatted key is returned and
            // the args are not used.
            return new DelegatingRequestText(
                () => translatedFormat?.FormatWith(args) ?? formatLocKey,
                locService => { translatedFormat = locService.TranslateByKey(formatLocKey); });
        }
        #endregion

        /// <summary>
        /// Adapter that implements both IRequestText and ILocalizableEntity, so code that localizes
        /// entities can reach the captured callbacks.
        /// </summary>
        private class DelegatingRequestText : IRequestText, ILocalizableEntity
        {
            #region Fields
            private readonly Func<string>                               getText;
            private readonly Action<ILocalizationService> localize;
            #endregion

            #region Constructors
            public DelegatingRequestText(Func<string> getText, Action<ILocalizationService> localize)
            {
                Assert.ArgumentNotNull(getText, nameof(getText));
                Assert.ArgumentNotNull(localize, nameof(localize));

                this.getText = getText;
                this.localize = localize;
            }
            #endregion

            #region Methods
            public string GetText()
            {
                return this.getText();
            }

            /// <summary>
            /// For the Loc and LocFormatted texts, each call translates again and overwrites the
            /// captured value.
            /// </summary>
            public void Localize(ILocalizationService service)
            {
                this.localize(service);
            }
            #endregion
        }
    }
}
