/*
 * Supplies a fixed, built-in set of activators and initializers and ignores the configuration and
 * the type resolver for both. Settings are still read from the configuration's settings/setting
 * elements. The factory stops at the first activator that returns an object and at the first
 * initializer that accepts a node, so the position of each entry in these lists decides which one
 * wins.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectActivators;
using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
    public class FixedFactoryExtender : IFactoryExtender
    {
        /// <summary>
        /// Created once per extender instance. Every call returns these same instances, so any
        /// state they hold is shared by all factories built from this extender.
        /// </summary>
        private IReadOnlyList<IObjectActivator> Activators { get; } = new List<IObjectActivator>
        {
            new CreateFromReference(),
            new CreateFromType(),
            new CreateFromSettingReference(),
            new CreateFromEnumerableType(),
            new GetStringValue()
        };

        private IReadOnlyList<IObjectInitializer> Initializers { get; } = new List<IObjectInitializer>
        {
            new AddElementToCollection(),
            new InvokeMethodPassArgumentSimple(),
            new InvokeMethodPassMultipleArgs(),
            new InvokeMethodPassRawNodes(),
            new InvokeMethodPassEntireNode(),
            new HintGuard(),
            new AssignPropertyValue()
        };

        public IEnumerable<IObjectActivator> ResolveActivators(XElement configuration, ITypeResolver typeResolver) => Activators;

        public IEnumerable<IObjectInitializer> ResolveInitializers(XElement configuration, ITypeResolver typeResolver) => Initializers;

        /// <summary>
        /// A new settings object is created on every call, from the root element that the factory
        /// passes in.
        /// </summary>
        public ISettings ResolveSettings(XElement configuration, ITypeResolver typeResolver) => new ConfigurationBasedSettings(configuration);
    }
}
