/*
 * Asynchronous pipeline step; contravariant, so a processor of base args also accepts derived
 * ones.
 */
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Core.Pipelines
{
    public interface IAsyncPipelineProcessor<in T> where T : PipelineArgs
    {
        Task ProcessAsync(T args);
    }
}
