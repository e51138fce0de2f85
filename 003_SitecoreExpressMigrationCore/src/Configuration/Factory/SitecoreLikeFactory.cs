/*
 * Creates and initializes objects from an XML configuration document. On construction it asks the
 * extender for activators, initializers and settings, passing itself as the type resolver.
 * CreateObject computes a key from the node's ancestry and returns a cached singleton if there is
 * one. Otherwise, under a lock, it rejects mode="off" nodes and lets the first activator that
 * returns non-null build the object. It then offers each eligible child element to the
 * initializers in order. It caches the result only for singleInstance="true". Activators and
 * initializers call back into CreateObject and ConvertObject through IFactoryHelper. The C# lock
 * is re-entrant, so this recursion on the same thread does not block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory
{
    public class SitecoreLikeFactory : IFactory, IFactoryHelper, ITypeResolver
    {
        /// <summary>
        /// Maps an XPath string to the element it selected. Entries are never removed, so each path
        /// is evaluated only once.
        /// </summary>
        private readonly ConcurrentDictionary<string, XElement> nodeCache = new ConcurrentDictionary<string, XElement>();
        /// <summary>
        /// Holds only objects created from nodes of this factory's own document that are marked
        /// singleInstance="true".
        /// </summary>
        private readonly ConcurrentDictionary<string, object> singletonObjectCache = new ConcurrentDictionary<string, object>();
        private readonly object syncRoot = new object();

        public XElement Configuration => ConfigurationDoc.Root;

        public ISettings Settings { get; }

        private XDocument ConfigurationDoc { get; }

        private IReadOnlyList<IObjectActivator> ObjectActivators { get; }

        private IReadOnlyList<IObjectInitializer> ObjectInitializers { get; }

        public SitecoreLikeFactory(XDocument configurationDoc, IFactoryExtender extender)
        {
            Assert.ArgumentNotNull(configurationDoc, nameof(configurationDoc));
            Assert.ArgumentNotNull(extender, nameof(extender));

            var rootNode = configurationDoc.Root;
            Assert.IsNotNull(rootNode, "Root element should not be null.");

            ConfigurationDoc = configurationDoc;
            // Passing this before Settings is assigned means an extender must not rely on the
            // factory's settings while it resolves.
            ObjectActivators = extender.ResolveActivators(rootNode, this).ToList();
            ObjectInitializers = extender.ResolveInitializers(rootNode, this).ToList();
            Settings = extender.ResolveSettings(rootNode, this);
        }

        public object ConvertObject(object value, Type targetType)
        {
            // Conversion order: return the value unchanged if it already fits; parse an enum from
            // a string; use a TypeDescriptor converter; use Convert.ChangeType for IConvertible
            // values; format as string; otherwise throw.
            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }

            if (targetType.IsEnum && value is string stringValue)
            {
                // Enum.Parse is case-sensitive here. It also accepts numeric strings and
                // comma-separated flag names.
                return Enum.Parse(targetType, stringValue);
            }

            // This covers strings for most primitive types. For example, "2" targeting int goes
            // through Int32Converter and yields 2.
            var typeConverter = TypeDescriptor.GetConverter(targetType);
            if (typeConverter.CanConvertFrom(value.GetType()))
            {
                return typeConverter.ConvertFrom(value);
            }

            if (value is IConvertible)
            {
                return Convert.ChangeType(value, targetType);
            }

            if (targetType == typeof(string))
            {
                return Convert.ToString(value);
            }

            throw new InvalidCastException($"Unable to convert value of type {value.GetType().FullName} to expected type {targetType.FullName}.");
        }

        public object CreateObject(XElement configNode)
        {
            Assert.ArgumentNotNull(configNode, nameof(configNode));
            var cacheKey = GetObjectCacheKey(configNode);
            // This first lookup happens without the lock, so cached singletons are returned
            // without waiting on creation in other threads.
            if (cacheKey != null && singletonObjectCache.TryGetValue(cacheKey, out var obj))
            {
                return obj;
            }

            lock (syncRoot)
            {
                // Checked again inside the lock so that two threads racing on the same
                // singleInstance node do not both create it.
                if (cacheKey != null && singletonObjectCache.TryGetValue(cacheKey, out obj))
                {
                    return obj;
                }

                // The comparison ignores case, so mode="OFF" is also rejected.
                if (configNode.Attribute("mode")?.Value.ToLowerInvariant() == "off")
                {
                    throw new InvalidOperationException($"The requested object has mode=off. Node path: {configNode.GetNodePath()}.");
                }

                obj = DoCreateObjectUnsafe(configNode);
                if (cacheKey != null)
                {
                    var singleInstanceStr = configNode.Attribute("singleInstance")?.Value;
                    // Any value other than "true", ignoring case, produces a new object on every
                    // request.
                    if (singleInstanceStr?.ToLowerInvariant() == "true")
                    {
                        singletonObjectCache[cacheKey] = obj;
                    }
                }

                return obj;
            }
        }

        public object CreateObject(string configPath)
        {
            Assert.ArgumentNotNullOrEmpty(configPath, nameof(configPath));

            // "factory" and "settings" are reserved paths. They return this factory and its
            // settings without touching the XML.
            if (configPath == "factory")
            {
                return this;
            }

            if (configPath == "settings")
            {
                return Settings;
            }

            // Any other path is an XPath relative to the root element.
            var node = GetConfigNode(configPath);
            return CreateObject(node);
        }

        public T CreateObject<T>(string xpath) => (T)CreateObject(xpath);

        public T CreateObject<T>(XElement configNode) => (T)CreateObject(configNode);

        public XElement GetConfigNode(string xpath)
        {
            Assert.ArgumentNotNullOrEmpty(xpath, nameof(xpath));
            if (nodeCache.TryGetValue(xpath, out XElement cachedNode))
            {
                return cachedNode;
            }

            var node = Configuration.XPathSelectElement(xpath);
            // A path that selects nothing fails here and is not cached, so a later call evaluates
            // it again.
            Assert.IsNotNull(node, p => $"Could not find configuration node: {p}", xpath);
            nodeCache[xpath] = node;
            return node;
        }

        public Type ResolveType(string typeName)
        {
            Assert.ArgumentNotNullOrEmpty(typeName, nameof(typeName));

            // First try to use type name as an assembly-qualified name
            var type = Type.GetType(typeName, throwOnError: false, ignoreCase: true);

            // Otherwise try to find this type in any loaded assembly
            if (type == null)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                // Only assemblies already loaded are searched. If two of them define the same
                // name, SingleOrDefault throws instead of choosing one.
                type = assemblies
                    .Select(a => a.GetType(typeName, throwOnError: false, ignoreCase: true))
                    .SingleOrDefault(t => t != null);
            }

            Assert.IsNotNull(type, tn => $"Could not resolve type name: {tn}.", typeName);
            return type;
        }

        private object DoCreateObjectUnsafe(XElement configNode)
        {
            ActivatedObject activatedObject = null;

            try
            {
                foreach (var activator in ObjectActivators)
                {
                    activatedObject = activator.TryActivateObject(configNode, this);
                    if (activatedObject != null)
                    {
                        break;
                    }
                }

                // Every activator returned null, so no registered activator recognizes this node.
                Assert.IsNotNull(activatedObject, "Unable to find object activator to instantiate object.");
                if (!activatedObject.SkipInitialization)
                {
                    InitializeObject(configNode, activatedObject.Result);
                }
            }
            catch (Exception ex)
            {
                // Nested CreateObject calls wrap their failures too, so the exception chain lists
                // the path of each node from the outermost to the innermost.
                throw new InvalidOperationException($"Unable to create and initialize object. Node path: {configNode.GetNodePath()}.", ex);
            }

            return activatedObject.Result;
        }

        private string GetObjectCacheKey(XElement node)
        {
            // Nodes from another document, or detached nodes, get no key and are therefore never
            // cached.
            if (!ReferenceEquals(node.Document, ConfigurationDoc))
            {
                return null;
            }

            // The key lists each element and its attributes from the node up to the root. For
            // example: `service[type='A' singleInstance='true' ] -> services[] -> configuration[]
            // -> `. Sibling elements with the same name and attributes produce the same key and so
            // share one singleton.
            var sb = new StringBuilder();
            var currentNode = node;
            while (currentNode != null)
            {
                sb.Append(currentNode.Name);
                sb.Append("[");
                foreach (var attribute in currentNode.Attributes())
                {
                    sb.AppendFormat("{0}='{1}' ", attribute.Name, attribute.Value);
                }

                sb.Append("] -> ");
                currentNode = currentNode.Parent;
            }

            return sb.ToString();
        }

        private void InitializeObject(XElement configNode, object obj)
        {
            if (ObjectInitializers.Count == 0)
            {
                return;
            }

            // Every child element is offered to the initializers except param elements and those
            // with hint="skip". The "skip" comparison is case-sensitive.
            var initializerNodes = configNode.Elements().Where(IsObjectInitializerNode);
            foreach (var initializerNode in initializerNodes)
            {
                try
                {
                    var nodeProcessed = false;
                    foreach (var initializer in ObjectInitializers)
                    {
                        nodeProcessed = initializer.TryProcessNode(initializerNode, obj, this);
                        if (nodeProcessed)
                        {
                            break;
                        }
                    }

                    // A child element that no initializer accepts is an error, so unrecognized
                    // child elements fail object creation instead of being ignored.
                    Assert.IsTrue(nodeProcessed, "Unable to find object initializer to process node.");
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"Unable to initialize object. Node path: {initializerNode.GetNodePath()}.", ex);
                }
            }
        }

        private bool IsObjectInitializerNode(XElement node)
        {
            if (node.Name.LocalName == "param")
            {
                return false;
            }

            var hint = node.Attribute("hint")?.Value;
            if (hint == "skip")
            {
                return false;
            }

            return true;
        }
    }
}
