/*
 * Groups item info providers, a location container and a key security provider into one object
 * that callers read through the interface. The constructor rejects null for each argument, so
 * consumers can use all three properties without null checks.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.Security;

namespace Sitecore.ExpressMigration.Core.Data.Instance
{
    
    public interface IEtalonInstance
    {
        InstanceItemInfoProviders ItemInfoProviders { get; }

        ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> Locations { get; }

        IKeySecurityProvider SecurityProvider { get; }
    }
    public class EtalonInstance: IEtalonInstance
    {

        /// <summary>
        /// Arguments are checked in order, so a null fails before any property is assigned and no
        /// partly built instance exists.
        /// </summary>
        public EtalonInstance(
            InstanceItemInfoProviders itemInfoProviders,
            ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> locations,
            IKeySecurityProvider securityProvider
            )
        {
            Assert.ArgumentNotNull(itemInfoProviders, nameof(itemInfoProviders));
            Assert.ArgumentNotNull(locations, nameof(locations));
            Assert.ArgumentNotNull(securityProvider, nameof(securityProvider));

            ItemInfoProviders = itemInfoProviders;
            Locations = locations;
            SecurityProvider = securityProvider;
        }

        /// <summary>
        /// Getter-only properties are set only in the constructor, so these references never change
        /// afterwards.
        /// </summary>
        public InstanceItemInfoProviders ItemInfoProviders { get; }

        public ILocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider> Locations { get; }

        public IKeySecurityProvider SecurityProvider { get; }
    }
}
