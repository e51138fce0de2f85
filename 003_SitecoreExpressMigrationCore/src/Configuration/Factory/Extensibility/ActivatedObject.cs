/*
 * Pairs a newly activated non-null object with a flag that tells the factory whether to skip
 * running initializers over the node's child elements.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
    public class ActivatedObject
    {
        public object Result { get; }

        public bool SkipInitialization { get; }

        public ActivatedObject(object result, bool skipInitialization = false)
        {
            Assert.ArgumentNotNull(result, nameof(result));
            SkipInitialization = skipInitialization;
            Result = result;
        }
    }
}
