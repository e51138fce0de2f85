/*
 * Lets a processor receive its configured string parameters, looked up by name.
 */
using System.Collections.Generic;

namespace Sitecore.ExpressMigration.Core.Pipelines
{
    public interface IInitializeProcessor
    {
        void Initialize(IReadOnlyDictionary<string, string> parameters);
    }
}
