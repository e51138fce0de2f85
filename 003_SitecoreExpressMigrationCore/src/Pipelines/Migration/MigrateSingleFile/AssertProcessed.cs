/*
 * Ends the single-file pipeline with an InvalidOperationException when no earlier step marked the
 * operation processed; the message names the operation's location key and path.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateSingleFile
{
  public class AssertProcessed : IPipelineProcessor<MigrateSingleFileArgs>
  {
    public virtual void Process(MigrateSingleFileArgs args)
    {
      if (!args.IsProcessed)
      {
        throw new InvalidOperationException(
          $"Operation should be processed. LocationKey:{args.Operation.LocationKey}; Path:{args.Operation.Path};");
      }
    }
  }
}
