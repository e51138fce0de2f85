/*
 * Abstractions for configuration XML. They cover a single keyed file and a pair of source and
 * comparison documents that share one target path. A loader reads a document by its relative path.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration
{
    public interface ISingleConfigurationFileContainer
    {
        string KeyRelativeFileName { get; }

        XmlDocument Content();
    }

    public interface IConfigurationFilesContainer
    {
        string TargetRelativeFilePath { get; }

        XmlDocument ComparisonContent();

        XmlDocument SourceContent();
    }

    public interface IConfigurationContentLoader
    {
        XmlDocument Load(string configurationFileRelativePath);
    }
}
