/*
 * Registers where the comparison instance's configuration lives. It reads the metadata path left
 * by ExtractMetadata, points at the configs folder inside it, and stores a location provider
 * filtered to config files on args.ConfigurationLocation, which RegisterMetadataLocationContainer
 * later requires.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeComparisonMetadataInstance
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Files;
    using Sitecore.ExpressMigration.Core.Pipelines;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;

    public class RegisterMetadataConfigurationLocation : IPipelineProcessor<InitializeComparisonInstanceArgs>
    {
        private readonly IFileLocationFactory fileFactory;

        public RegisterMetadataConfigurationLocation(IFileLocationFactory fileFactory)
        {
            Assert.ArgumentNotNull(fileFactory, "fileFactory");
            this.fileFactory = fileFactory;
        }

        public void Process(InitializeComparisonInstanceArgs args)
        {
            Assert.ArgumentNotNull(args, "args");

            string metadataPath = args.GetMetadataPath();
            Assert.IsNotNull(metadataPath, $"{nameof(metadataPath)} is null.");

            // The folder is joined with a literal backslash rather than Path.Combine, so the
            // result is a Windows-style path.
            string configFolder = $"{metadataPath}\\{FileNames.Configs}";
            var configFileFilter = this.fileFactory.GetConfigFileFilter(configFolder);
            args.ConfigurationLocation = this.fileFactory.GetLocationProvider("config", configFolder, configFileFilter);
        }
    }
}
