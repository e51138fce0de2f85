/*
 * Stores and reads the extracted metadata folder path in the args' CustomData under one key; this
 * is the hand-off between ExtractMetadata and the processors that register providers.
 */
namespace Sitecore.ExpressMigration.Metadata.Domain.Pipelines.InitializeComparisonMetadataInstance
{
    using Sitecore.ExpressMigration.Core.Diagnostics;
    using Sitecore.ExpressMigration.Core.Extensions;
    using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeComparisonInstance;

    public static class InitializeComparisonInstanceArgsExtensions
    {
        private const string MetadataPathKey = "MetadataPath";

        public static string GetMetadataPath(this InitializeComparisonInstanceArgs args)
        {
            Assert.ArgumentNotNull(args, "args");

            // Yields null if nothing was stored, or if the stored value is not a string because of
            // the as cast; the reading processors then fail their assertion.
            return args.CustomData.GetValueOrNull(MetadataPathKey) as string;
        }

        public static void SetMetadataPath(this InitializeComparisonInstanceArgs args, string metadataPath)
        {
            Assert.ArgumentNotNull(args, "args");
            Assert.ArgumentNotNullOrEmpty(metadataPath, "metadataPath");

            // Indexer assignment replaces any earlier path.
            args.CustomData[MetadataPathKey] = metadataPath;
        }
    }
}
