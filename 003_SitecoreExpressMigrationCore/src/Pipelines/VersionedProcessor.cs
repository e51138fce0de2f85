/*
 * Runs a pipeline step only for source versions inside a configured range. Initialize reads the
 * range from the required sourceVersion parameter, and Process calls the derived ProcessVersioned
 * only when the arguments' source version falls in that range, doing nothing otherwise. Initialize
 * must be called before Process.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


namespace Sitecore.ExpressMigration.Core.Pipelines
{
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    public abstract class VersionedProcessor<T> : IPipelineProcessor<T>, IInitializeProcessor 
        where T : PipelineArgs, IVersionArgs
    {
        private VersionRange versionRange;
        
        public void Initialize(IReadOnlyDictionary<string, string> parameters)
        {
            Assert.ArgumentNotNull(parameters, nameof(parameters));

            const string paramName = "sourceVersion";
            string value;
            // A missing key throws instead of falling back to a default, so no processor is left
            // without a range once Initialize returns.
            if (!parameters.TryGetValue(paramName, out value))
            {
                throw new ArgumentException($"The {paramName} is not specified in {nameof(parameters)}.");
            }

            versionRange = VersionRange.Parse(value);
        }

        public void Process(T args)
        {
            Assert.ArgumentNotNull(args, nameof(args));
            // Guards against Process being called before Initialize, while the range field is
            // still null.
            Assert.IsTrue(versionRange != null, "The pipeline processor should be initialized.");

            if (versionRange.IsInRange(args.SourceVersion))
            {
                ProcessVersioned(args);
            }
        }

        protected abstract void ProcessVersioned(T args);
    }
}
