/*
 * Finds plugins by loading each .dll in a plugins folder under the application's base directory
 * and creating one instance of each exported concrete class that implements IModulePlugin. Only
 * the folder check and file listing go through the injected IFileSystem; assemblies are loaded
 * from disk with Assembly.LoadFile.
 */
using Sitecore.ExpressMigration.Core.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;

namespace Sitecore.ExpressMigration.Core.Plugin
{
    public class PluginRepository : IPluginRepository
    {
        #region Constants

        private const string PluginFolderName = "plugins";

        #endregion

        #region Properties

        private IFileSystem FileSystem { get; }

        #endregion

        #region [Cnsr] PluginRepository()

        public PluginRepository()
            : this(new FileSystem())
        {
        }

        public PluginRepository(IFileSystem fileSystem)
        {
            Assert.ArgumentNotNull(fileSystem, nameof(fileSystem));

            FileSystem = fileSystem;
        }

        #endregion

        #region LoadPlugins()

        public IReadOnlyCollection<IModulePlugin> LoadPlugins()
        {
            var plugins = new List<IModulePlugin>();

            string pluginDirPath = FileSystem.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PluginFolderName);

            if (!FileSystem.Directory.Exists(pluginDirPath))
            {
                // A missing folder is not an error; the empty list simply means there are no
                // plugins.
                return plugins;
            }

            // Only the top level of the folder is searched, and plugin order follows the order of
            // this listing.
            string[] assemblyPaths = FileSystem.Directory.GetFiles(pluginDirPath, "*.dll");

            Type pluginInterface = typeof(IModulePlugin);

            foreach (string assemblyPath in assemblyPaths)
            {
                Assembly assembly = Assembly.LoadFile(assemblyPath);

                IEnumerable<Type> pluginTypes = assembly.GetExportedTypes().Where(
                    t => pluginInterface.IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);

                // Activator.CreateInstance needs a public parameterless constructor; a plugin type
                // without one makes the call throw and stops the whole load.
                plugins.AddRange(pluginTypes.Select(pluginType => (IModulePlugin) Activator.CreateInstance(pluginType)));
            }

            return plugins;
        }

        #endregion
    }
}
