/*
 * Holds the WFFM localization service, created once at construction by passing a parent
 * localization service to a factory. The parameterless constructor uses the core ServiceLocator's
 * service and the default WffmLocalizationServiceFactory; the other lets callers supply both and
 * rejects nulls.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Wffm.Globalization;

namespace Sitecore.ExpressMigration.Wffm.Services
{
	public class WffmServiceLocatorContainer
	{
		public WffmServiceLocatorContainer() : this(ServiceLocator.LocalizationService, new WffmLocalizationServiceFactory())
		{
		}

		public WffmServiceLocatorContainer(ILocalizationService currentServiceLocator, IWffmLocalizationServiceFactory wffmLocServiceFactory)
		{
			Assert.ArgumentNotNull(currentServiceLocator, nameof(currentServiceLocator));
			Assert.ArgumentNotNull(wffmLocServiceFactory, nameof(wffmLocServiceFactory));

			LocalizationService = wffmLocServiceFactory.Create(currentServiceLocator);
		}

		public ILocalizationService LocalizationService { get; }
	}
}
