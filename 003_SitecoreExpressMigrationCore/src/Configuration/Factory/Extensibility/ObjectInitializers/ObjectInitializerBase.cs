/*
 * Shared base for initializers, providing the hint attribute name they inspect and the binding
 * flags for public instance member lookup that ignores case.
 */
using System.Reflection;
using System.Xml.Linq;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility.ObjectInitializers
{
    public abstract class ObjectInitializerBase : IObjectInitializer
    {
        protected const string HintAttributeName = "hint";

        protected BindingFlags PublicInstanceFlag { get; } = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;

        public abstract bool TryProcessNode(XElement node, object targetObj, IFactoryHelper factoryHelper);
    }
}
