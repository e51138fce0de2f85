/*
 * Abstracts reading typed metadata objects from files and writing them to files.
 */
namespace Sitecore.ExpressMigration.Metadata.Infrastructure.Abstraction
{
    public interface IMetadataSerializer
    {
        T ReadFromFile<T>(string fileName);

        void WriteToFile<T>(string fileName, T metadata);
    }
}
