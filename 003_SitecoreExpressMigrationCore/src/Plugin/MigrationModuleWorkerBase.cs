/*
 * Gives module workers empty defaults for every migration hook, so a subclass overrides only the
 * hooks it needs. The file hook passes the incoming stream through unchanged.
 */
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.LocalStorage.Operations;
using System.IO;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    public abstract class MigrationModuleWorkerBase : IMigrationModuleWorker
    {
        public virtual void OnAfterMigration()
        {
        }

        public virtual void OnBeforeMigration()
        {
        }

        /// <summary>
        /// Returning the same stream leaves the file content as it was; an override may wrap it or
        /// return a replacement.
        /// </summary>
        public virtual Stream OnFileMigrating(FileOperation operation, Stream fileStream)
        {
            return fileStream;
        }

        public virtual void OnItemMigrating(ItemOperation operation, ItemRecord item)
        {
        }
    }
}
