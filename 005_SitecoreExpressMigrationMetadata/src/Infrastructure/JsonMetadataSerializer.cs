/*
 * Reads and writes metadata objects as JSON text files through IFileUtil. It appends ".json" to
 * any name that does not already end with it, so callers can pass bare names such as those in
 * FileNames.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction;

namespace Sitecore.ExpressMigration.Metadata.Infrastructure
{
    public class JsonMetadataSerializer : IMetadataSerializer
    {
        private readonly IFileUtil fileUtil;

        public JsonMetadataSerializer(IFileUtil fileUtil)
        {
            Assert.ArgumentNotNull(fileUtil, nameof(fileUtil));
            this.fileUtil = fileUtil;
        }

        public T ReadFromFile<T>(string fileName)
        {
            Assert.ArgumentNotNullOrEmpty(fileName, nameof(fileName));

            fileName = fileUtil.EnsureExtension(fileName, ".json");

            // The using block closes the reader even when deserialization throws.
            using (var reader = fileUtil.OpenTextFile(fileName))
            {
                var serializer = new JsonSerializer();

                return (T)serializer.Deserialize(reader, typeof(T));
            }
        }

        public void WriteToFile<T>(string fileName, T metadata)
        {
            Assert.ArgumentNotNullOrEmpty(fileName, nameof(fileName));
            Assert.ArgumentNotNull(metadata, nameof(metadata));

            fileName = fileUtil.EnsureExtension(fileName, ".json");
            // An existing file is removed before a new one is created at the same name.
            fileUtil.DeleteFile(fileName);

            using (var writer = fileUtil.CreateTextFile(fileName))
            {
                // Null properties are left out of the file, and reading back leaves them at their
                // defaults; an ItemMetadata whose BaseTemplates is null round-trips as null.
                var serializer = new JsonSerializer {NullValueHandling = NullValueHandling.Ignore};

                serializer.Serialize(writer, metadata);
            }
        }
    }
}
