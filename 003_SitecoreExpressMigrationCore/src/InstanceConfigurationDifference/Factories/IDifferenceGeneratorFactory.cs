/*
 * Creates the two output generators for changed elements: an IDiffGenerator and an
 * IPatchGenerator.
 */
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.PatchGenerator;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Factories
{
    public interface IDifferenceGeneratorFactory
    {
        IDiffGenerator CreateDiffGenerator();

        IPatchGenerator CreatePatchGenerator();
    }
}
