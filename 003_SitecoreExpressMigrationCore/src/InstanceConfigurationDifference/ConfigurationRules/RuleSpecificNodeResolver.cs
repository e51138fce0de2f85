/*
 * Finds the configuration nodes whose content depends on rule values. First it traces the
 * configuration build with no rules to collect baseline snapshots. Then, for each candidate rule
 * combination, it runs the trace again in parallel and compares each snapshot with the baseline
 * snapshot at the same position. The XPaths of all differing nodes are gathered into a concurrent
 * set. Finally, any path nested under another collected path is removed. The tracer and the
 * baseline list are shared by all parallel workers, and every trace must raise the same number of
 * snapshot events as the baseline trace.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Files;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules.RuleCombinations;
using Sitecore.ExpressMigration.Core.Migration.Status;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ConfigurationRules
{
  /// <inheritdoc />
  public class RuleSpecificNodeResolver : IRuleSpecificNodeResolver
  {
    private readonly IConfigurationDocumentComparator configurationComparator;
    private readonly IConfigurationTracerFactory configurationTracerFactory;

    /// <summary>
    /// -1 means no limit, following the ParallelOptions convention.
    /// </summary>
    private int maxDegreeOfParallelism;

    /// <summary>
    /// Gets or sets the maximum degree of parallelism.
    /// </summary>
    /// <value>
    /// The maximum degree of parallelism.
    /// </value>
    public int MaxDegreeOfParallelism
    {
      get
      {
        return this.maxDegreeOfParallelism;
      }

      set
      {
        // Only positive values or -1 are accepted, which are the values
        // ParallelOptions.MaxDegreeOfParallelism allows.
        Assert.ArgumentInRange(
           value > 0 || value == -1,
        value,
        "value",
        "degree of parallelism is invalid.");

        this.maxDegreeOfParallelism = value;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RuleSpecificNodeResolver" /> class.
    /// </summary>
    /// <param name="configurationTracerFactory">The configuration tracer factory.</param>
    /// <param name="configurationComparator">The configuration comparator.</param>
    public RuleSpecificNodeResolver(
      IConfigurationTracerFactory configurationTracerFactory,
      IConfigurationDocumentComparator configurationComparator)
    {
      Assert.ArgumentNotNull(configurationTracerFactory, nameof(configurationTracerFactory));
      Assert.ArgumentNotNull(configurationComparator, nameof(configurationComparator));

      this.configurationTracerFactory = configurationTracerFactory;
      this.configurationComparator = configurationComparator;

      // Defaults to an unlimited degree of parallelism.
      this.MaxDegreeOfParallelism = -1;
    }

    private static IEnumerable<string> GetNonOverlappingXPathsOnly(IEnumerable<string> xPaths)
    {
      // An ancestor path is always shorter than its descendants, so sorting by length puts
      // ancestors before the paths under them. For example, "a", "a/b" and "ab/c" keep "a" and
      // "ab/c", because "ab/c" does not start with "a/".
      var sortedByDepthXPaths = xPaths.OrderBy(str => str.Length);
      var result = new List<string>();

      foreach (var xPath in sortedByDepthXPaths)
      {
        // Let sortedByDepthXPaths contains "a/b" and "a", then after this check result contain "a" only and excludes "a/b" as "a" xpath is a higher level ancestor
        // Part of efficient algorithm to removes overlapped XPaths.
        var overlappingParentExists = result.Any(existingXPath => xPath.StartsWith(existingXPath + @"/", StringComparison.Ordinal));
        // The "/" suffix in the check above prevents "a" from being treated as a parent of "ab".
        if (!overlappingParentExists)
        {
          result.Add(xPath);
        }
      }

      return result;
    }

    /// <summary>
    /// Returns the snapshots in the order the tracer raises them; that position is what pairs them
    /// with later traces.
    /// </summary>
    private static IReadOnlyList<XmlDocument> GetPureConfigurationSnapshots(
      IConfigurationTracer configurationTracer, IMigrationAnalyzingStatusWriter analyzingStatusWriter)
    {
      var result = new List<XmlDocument>();

      var receiver = new DelegatingConfigurationTraceEventsReceiver();
      receiver.OnConfigurationAppendedEvent += (_, doc) =>
      {
        // A clone is stored, so later changes to the passed document do not alter the stored
        // baseline.
        result.Add((XmlDocument)doc.Clone());
        analyzingStatusWriter.IncreaseAnalyzedCount(1);
      };

      // The empty combination defines the baseline, with no rule values set.
      var definedRules = new ConfigurationRuleCombination(Enumerable.Empty<ConfigurationRuleValue>());
      configurationTracer.TraceConfigurationBuilding(definedRules, receiver);

      return result;
    }

    /// <summary>
    /// Resolves the rule specific xpaths.
    /// </summary>
    /// <param name="locationProvider">The location provider.</param>
    /// <param name="possibleRuleCombinations">The possible rule combination that should be tested.</param>
    /// <param name="analyzingStatusWriter">The analyzing status writer.</param>
    /// <returns>Returns collection of xpaths that contain rule specific nodes.</returns>
    public IEnumerable<string> ResolveRuleSpecificXPaths(
      IReadOnlyLocationProvider locationProvider,
      IEnumerable<ConfigurationRuleCombination> possibleRuleCombinations,
      IMigrationAnalyzingStatusWriter analyzingStatusWriter)
    {
      Assert.ArgumentNotNull(locationProvider, nameof(locationProvider));
      Assert.ArgumentNotNull(possibleRuleCombinations, nameof(possibleRuleCombinations));
      Assert.ArgumentNotNull(analyzingStatusWriter, nameof(analyzingStatusWriter));

      var configTracer = this.configurationTracerFactory.CreateTracer(locationProvider);
      var pureSnapshots = GetPureConfigurationSnapshots(configTracer, analyzingStatusWriter);
      // Used as a thread-safe set of XPaths; the byte value is ignored, and paths are compared
      // ordinally.
      var results = new ConcurrentDictionary<string, byte>(StringComparer.Ordinal);

      var options = new ParallelOptions { MaxDegreeOfParallelism = this.MaxDegreeOfParallelism };
      // Each combination is traced on its own worker, and each worker keeps its own HashSet; only
      // the shared dictionary is written across threads.
      Parallel.ForEach(possibleRuleCombinations, options, combination =>
      {
        var xPathsForCombination = this.GetXPathsForCombination(combination, configTracer, pureSnapshots, analyzingStatusWriter);

        foreach (var xPath in xPathsForCombination)
        {
          results.TryAdd(xPath, value: 0);
        }
      });

      // Paths from all combinations are reduced to the topmost ones, so a changed subtree is
      // reported once at its root.
      return GetNonOverlappingXPathsOnly(results.Keys);
    }

    private IEnumerable<string> GetXPathsForCombination(
      ConfigurationRuleCombination definedRules,
      IConfigurationTracer configTracer,
      IReadOnlyList<XmlDocument> pureSnapshots,
      IMigrationAnalyzingStatusWriter analyzingStatusWriter)
    {
      var result = new HashSet<string>(StringComparer.Ordinal);

      var receiver = new DelegatingConfigurationTraceEventsReceiver();
      // The counter pairs the nth snapshot of this trace with the nth baseline snapshot. It is
      // local to this call, so parallel calls do not share it.
      var counter = 0;
      receiver.OnConfigurationAppendedEvent += (_, currentSnapshot) =>
      {
        // The status count is raised once before the comparison and once after it, so it grows by
        // two per snapshot.
        analyzingStatusWriter.IncreaseAnalyzedCount(1);
        // Fails if this trace raises more snapshots than the baseline trace did.
        Assert.IsTrue(pureSnapshots.Count > counter, "Expected to have same number of elements in both sequences, however failed. Please verify the input sequences.");

        var pureSnapshot = pureSnapshots[counter++];
        // Compares the current snapshot with the baseline snapshot and returns the XPaths of the
        // nodes that differ.
        var differenceXPaths = this.configurationComparator.GetDifferenceAsNodeXPaths(currentSnapshot, pureSnapshot);

        result.UnionWith(differenceXPaths);

        analyzingStatusWriter.IncreaseAnalyzedCount(1);
      };

      configTracer.TraceConfigurationBuilding(definedRules, receiver);

      // Fails if this trace raised fewer snapshots than the baseline trace.
      Assert.IsTrue(pureSnapshots.Count == counter, "Expected to have same number of elements in both sequences, however failed. Please verify the input sequences.");

      return result;
    }
  }
}
