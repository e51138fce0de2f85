/*
 * Builds the comparison instance's location container from the extracted metadata. The
 * configuration location registered earlier is read through a DefaultInstanceConfigurationReader.
 * The container builder gathers location providers using a callback that creates metadata-backed
 * providers, and the resulting container is stored on args.LocationContainer. The step depends on
 * both the metadata path and args.ConfigurationLocation, so it has to follow ExtractMetadata and
 * RegisterMetadataConfigurationLocation.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeComparisonMetadataInstance
{
    using System.Collections.Generic;

    using Sitecore.ExpressMigration.Core.Data.Instance.Configuration;
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Files;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;
    using Sitecore.ExpressMigration.Metadata.Domain.Providers;

    public class RegisterMetadataLocationContainer : IPipelineProcessor<InitializeComparisonInstanceArgs>
    {
        private readonly IConfigurationBuilder configurationBuilder;

        private readonly ILocationContainerBuilder containerBuilder;

        private readonly IMetadataProviderFactory providerFactory;

        public RegisterMetadataLocationContainer(IMetadataProviderFactory providerFactory, ILocationContainerBuilder containerBuilder, IConfigurationBuilder configurationBuilder)
        {
            Assert.ArgumentNotNull(providerFactory, "providerFactory");
            Assert.ArgumentNotNull(containerBuilder, "containerBuilder");
            Assert.ArgumentNotNull(configurationBuilder, "configurationBuilder");

            this.providerFactory = providerFactory;
            this.containerBuilder = containerBuilder;
            this.configurationBuilder = configurationBuilder;
        }

        public void Process(InitializeComparisonInstanceArgs args)
        {
            Assert.ArgumentNotNull(args, "args");
            string metadataPath = args.GetMetadataPath();
            Assert.IsNotNull(metadataPath, $"{nameof(metadataPath)} is null.");
            Assert.PipelineArgsMemberIsNotNull(args.ConfigurationLocation, nameof(args.ConfigurationLocation));

            var configurationReader = new DefaultInstanceConfigurationReader(args.ConfigurationLocation, this.configurationBuilder);

            // The lambda captures metadataPath, so every provider the builder creates through it
            // reads from the same extracted folder; the builder supplies only the key and the root
            // folder.
            CreateLocationFunc<IKeyLocationProvider> createLocationFunc = (key, rootFolder) =>
                {
                    return providerFactory.GetLocationProvider(metadataPath, key, rootFolder);
                };

            ICollection<IKeyLocationProvider> locationProviders = containerBuilder.GetLocationProviders(metadataPath, configurationReader, createLocationFunc);

            // The providers are built as key location providers, but the container exposes them as
            // read-only location providers.
            args.LocationContainer = containerBuilder.BuildLocationContainer<IKeyLocationProvider, IReadOnlyLocationProvider>(locationProviders, args.ConfigurationLocation);
        }
    }
}
