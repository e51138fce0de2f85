/*
 * Attaches the comparison instance's security data. It asks the provider factory for a security
 * provider over the extracted metadata folder and stores it on args.SecurityDataProvider.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeComparisonMetadataInstance
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
    using Sitecore.ExpressMigration.Metadata.Domain.Providers;

    public class RegisterMetadataSecurityProvider : IPipelineProcessor<InitializeComparisonInstanceArgs>
    {
        private readonly IMetadataProviderFactory providerFactory;

        public RegisterMetadataSecurityProvider(IMetadataProviderFactory providerFactory)
        {
            Assert.ArgumentNotNull(providerFactory, "providerFactory");

            this.providerFactory = providerFactory;
        }

        public void Process(InitializeComparisonInstanceArgs args)
        {
            Assert.ArgumentNotNull(args, "args");

            string metadataPath = args.GetMetadataPath();
            // ExtractMetadata, or another SetMetadataPath call, must have run earlier in the same
            // pipeline; otherwise this assertion fails.
            Assert.IsNotNull(metadataPath, $"{nameof(metadataPath)} is null.");

            args.SecurityDataProvider = providerFactory.GetSecurityProvider(metadataPath);
        }
    }
}
