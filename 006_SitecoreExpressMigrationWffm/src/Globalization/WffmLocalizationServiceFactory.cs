/*
 * Builds a localization service scoped to the WFFM translations: the factory hands the parent
 * service a reader whose strings come from a XAML dictionary compiled into this assembly.
 */
using System;
using System.Reflection;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Globalization;

namespace Sitecore.ExpressMigration.Wffm.Globalization
{
	public class WffmLocalizationServiceFactory : IWffmLocalizationServiceFactory
	{
		public ILocalizationService Create(ILocalizationService parent)
		{
			Assert.ArgumentNotNull(parent, nameof(parent));

			var wffmTranslationReader = new WffmTranslationReader();

			return parent.CreateScopedService(wffmTranslationReader);
		}
	}

	public class WffmTranslationReader : XamlDictionaryTranslationsReader
	{
		protected override Uri GetResourceUri()
		{
			// The relative resource URI is built from the executing assembly's name, so the path
			// follows the assembly's actual name.
			return new Uri($"/{Assembly.GetExecutingAssembly().GetName().Name};component/Globalization/WffmTranslatedStrings.xaml", UriKind.Relative);
		}
	}
}
