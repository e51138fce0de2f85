/*
 * Puts a ConcurrentBatchEntityCollector on the args, built with BatchSize (default 10000) and the
 * file operations storage's Insert as its target.
 */
using Sitecore.ExpressMigration.Core.Collections;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;

namespace Sitecore.ExpressMigration.Core.Pipelines.Population.PopulateSingleLocation
{
  public class InitializeFileOperationCollector : IPipelineProcessor<PopulateSingleLocationArgs>
  {
    public int BatchSize { get; set; }

    public InitializeFileOperationCollector()
    {
      this.BatchSize = 10000;
    }

    public virtual void Process([NotNull] PopulateSingleLocationArgs args)
    {
      // An existing collector is kept, so a collector supplied beforehand is never replaced.
      if (args.OperationCollector == null)
      {
        args.OperationCollector = new ConcurrentBatchEntityCollector<FileOperation>(BatchSize, args.LocalStorage.Insert);
      }
    }
  }
}
