/*
 * Gives the comparison instance its item data. It creates one item info provider for the core
 * database and one for the master database, both reading from the extracted metadata folder, and
 * stores the pair on args.ItemInfoProviders.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeComparisonMetadataInstance
{
    using Sitecore.ExpressMigration.Core.Data;
    using Sitecore.ExpressMigration.Core.Data.Instance;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
    using Sitecore.ExpressMigration.Metadata.Domain.Providers;

    public class RegisterMetadataItemsContent : IPipelineProcessor<InitializeComparisonInstanceArgs>
    {
        private readonly IMetadataProviderFactory providerFactory;

        public RegisterMetadataItemsContent(IMetadataProviderFactory providerFactory)
        {
            Assert.ArgumentNotNull(providerFactory, "providerFactory");

            this.providerFactory = providerFactory;
        }

        public void Process(InitializeComparisonInstanceArgs args)
        {
            Assert.ArgumentNotNull(args, "args");
            string metadataPath = args.GetMetadataPath();
            // Fails when no earlier processor stored the metadata path, so this step has to run
            // after ExtractMetadata.
            Assert.IsNotNull(metadataPath, $"{nameof(metadataPath)} is null.");

            var coreProvider = providerFactory.GetItemInfoProvider(metadataPath, Constants.CoreDatabaseName);
            var masterProvider = providerFactory.GetItemInfoProvider(metadataPath, Constants.MasterDatabaseName);
            args.ItemInfoProviders = new InstanceItemInfoProviders(coreProvider, masterProvider);
        }
    }
}
