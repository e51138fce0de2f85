/*
 * Builds breaking-changes resolvers for one source and target version pair. The metadata and
 * comment injector given once to the constructor are shared by every resolver this factory
 * creates, while the two versions are supplied on each call.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Versioning;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.ContentInjection;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.BreakingChanges
{
  public class BreakingChangesResolverFactory : IBreakingChangesResolverFactory
  {
    private readonly IConfigurationBreakingChangesMetadata metadata;
    private readonly IXmlCommentInjector commentInjector;
    public BreakingChangesResolverFactory([NotNull]IConfigurationBreakingChangesMetadata breakingChangesMetadata, [NotNull]IXmlCommentInjector commentInjector)
    {
      Assert.ArgumentNotNull(breakingChangesMetadata, nameof(breakingChangesMetadata));
      Assert.ArgumentNotNull(commentInjector, nameof(commentInjector));

      this.metadata = breakingChangesMetadata;
      this.commentInjector = commentInjector;
    }

    /// <summary>
    /// Each call returns a new ConfigurationBreakingChangesResolver; a null version fails its
    /// assertion before any resolver is built.
    /// </summary>
    public IConfigurationBreakingChangesResolver CreateBreakinfChangesResolver(
      SitecoreVersion sourceVersion, SitecoreVersion targetVersion)
    {
      Assert.ArgumentNotNull(sourceVersion, nameof(sourceVersion));
      Assert.ArgumentNotNull(targetVersion, nameof(targetVersion));

      return new ConfigurationBreakingChangesResolver(this.metadata, this.commentInjector, sourceVersion, targetVersion);
    }
  }
}
