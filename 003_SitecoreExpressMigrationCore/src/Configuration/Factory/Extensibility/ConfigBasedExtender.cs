using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
    public class ConfigBasedExtender : IFactoryExtender
    {
        private const string FactoryExtensionsXPathPrefix = "factory.extensions/";

        public IEnumerable<IObjectActivator> ResolveActivators(XElement configuration, ITypeResolver typeResolver)
        {
            Assert.ArgumentNotNull(configuration, nameof(configuration));
            Assert.ArgumentNotNull(typeResolver, nameof(typeResolver));
            // The activators are produced lazily through yield, so a bad element fails only when
            // the sequence is enumerated. The factory enumerates it at once with ToList.
            return FindAndActivateExtensions<IObjectActivator>(configuration, "objectActivators/*", typeResolver);
        }

        public IEnumerable<IObjectInitializer> ResolveInitializers(XElement configuration, ITypeResolver typeResolver)
        {
            Assert.ArgumentNotNull(configuration, nameof(configuration));
            Assert.ArgumentNotNull(typeResolver, nameof(typeResolver));
            // Materialized here, so any failure to create an initializer surfaces during this
            // call.
            return FindAndActivateExtensions<IObjectInitializer>(configuration, "objectInitializers/*", typeResolver).ToList();
        }

        public ISettings ResolveSettings(XElement configuration, ITypeResolver typeResolver)
        {
            Assert.ArgumentNotNull(configuration, nameof(configuration));
            Assert.ArgumentNotNull(typeResolver, nameof(typeResolver));
            var settingsNode = configuration.XPathSelectElement($"{FactoryExtensionsXPathPrefix}settings");
            // The settings element is required. Without it, the factory that uses this extender
            // cannot be constructed.
            Assert.IsNotNull(settingsNode, "Unable to find settings node in factory extensions configuration.");
            return ActivateNode<ISettings>(settingsNode, typeResolver);
        }

        private static T ActivateNode<T>(XElement node, ITypeResolver typeResolver)
        {
            var className = node.Attribute("type")?.Value;
            Assert.IsNotNullOrEmpty(className, "Type name should be specified.");
            var objType = typeResolver.ResolveType(className);
            // Needs a public parameterless constructor. The cast throws InvalidCastException if
            // the resolved class does not implement T.
            return (T)Activator.CreateInstance(objType);
        }

        private IEnumerable<T> FindAndActivateExtensions<T>(XElement configuration, string extensionsXPath, ITypeResolver typeResolver)
        {
            var configNodes = configuration.XPathSelectElements($"{FactoryExtensionsXPathPrefix}{extensionsXPath}");
            foreach (var node in configNodes)
            {
                T worker;
                try
                {
                    worker = ActivateNode<T>(node, typeResolver);
                }
                catch (Exception ex)
                {
                    // Wraps creation failures with the path of the offending element. Failures in
                    // ResolveSettings are not wrapped this way.
                    throw new InvalidOperationException($"Unable to create factory extension. Node path: {node.GetNodePath()}.", ex);
                }

                yield return worker;
            }
        }
    }
}
