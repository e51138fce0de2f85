/*
 * Synchronous counterpart of the async processor, likewise contravariant in its args.
 */
namespace Sitecore.ExpressMigration.Core.Pipelines
{
    public interface IPipelineProcessor<in T> where T : PipelineArgs
    {
        void Process(T args);
    }
}
