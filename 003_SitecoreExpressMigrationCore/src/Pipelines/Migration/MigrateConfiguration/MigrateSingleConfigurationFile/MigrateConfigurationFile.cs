/*
 * Saves the file's XML document into memory, writes it through the target location at its target
 * relative path, and marks the file processed so later processors skip it.
 */
using System.IO;

namespace Sitecore.ExpressMigration.Core.Pipelines.Migration.MigrateConfiguration.MigrateSingleConfigurationFile
{
    public class MigrateConfigurationFile : IPipelineProcessor<MigrateSingleConfigurationFileArgs>
    {
        public virtual void Process(MigrateSingleConfigurationFileArgs args)
        {
            if (args.IsProcessed)
                return;

            using (var migratedFileContent = new MemoryStream())
            {
                args.ConfigurationContent.Save(migratedFileContent);
                // Rewinds the stream so the writer reads the saved XML from the start and not from
                // the end.
                migratedFileContent.Seek(0, SeekOrigin.Begin);

                args.TargetLocation.WriteFile(args.TargetRelativeFilePath, migratedFileContent);
                args.IsProcessed = true;
            }
        }
    }
}
