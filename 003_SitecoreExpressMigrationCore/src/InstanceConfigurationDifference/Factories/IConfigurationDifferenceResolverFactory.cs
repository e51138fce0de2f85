/*
 * Creates configuration difference resolvers: a plain difference resolver, or a patch resolver
 * that is given an instance configuration.
 */
using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories
{
    public interface IConfigurationDifferenceResolverFactory
    {
        IConfigurationDifferenceResolver CreateDifferenceResolver();

        IConfigurationDifferenceResolver CreatePatchResolver(IInstanceConfiguration instanceConfiguration);
    }
}
