/*
 * Builds a summary from the runner contexts, with a flag that marks the whole migration as failed.
 */
using System.Collections.Generic;
using Sitecore.ExpressMigration.Core.Migration.Runners;

namespace Sitecore.ExpressMigration.Core.Migration
{
    public interface IMigrationSummaryBuilder
    {
        IMigrationSummary BuildSummary(IEnumerable<IMigrationRunnerContext> runnerContexts, bool isFailed);
    }
}
