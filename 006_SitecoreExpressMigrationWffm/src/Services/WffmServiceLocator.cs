/*
 * Process-wide access point for the WFFM localization service, backed by one container created on
 * first use.
 */
using System;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Globalization;

namespace Sitecore.ExpressMigration.Wffm.Services
{
	/// <summary>
	/// Responsible for creating and resolving required WFM services.
	/// </summary>
	public static class WffmServiceLocator
	{
		public static ILocalizationService WffmLocalizationService => Container.LocalizationService;

		/// <summary>
		/// ExecutionAndPublication runs the factory once even under concurrent first access, so
		/// every caller shares the same container.
		/// </summary>
		private static readonly Lazy<WffmServiceLocatorContainer> ContainerLazy = new Lazy<WffmServiceLocatorContainer>(() => new WffmServiceLocatorContainer(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

		private static WffmServiceLocatorContainer Container => ContainerLazy.Value;
	}
}
