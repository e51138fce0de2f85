/*
 * Caches parsed XML configuration files on top of another configuration file-system proxy, while
 * all directory, existence, hidden-flag and path-mapping queries pass straight through to the
 * wrapped proxy. Only ReadXmlDocument is cached. Each path is read once and stored, and every
 * caller receives its own copy, so one caller's edits never reach the cache or another caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Xml;

using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.Configuration.Building.Abstractions;

namespace Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration
{
  public class CachingConfigurationFileSystemProxy : BaseConfigurationFileSystemProxy
  {
    private readonly BaseConfigurationFileSystemProxy innerProxy;
    /// <summary>
    /// Keys are compared case-insensitively, so "Web.config" and "web.config" share one entry.
    /// Paths are not normalized, so a relative and an absolute path to the same file are cached
    /// separately.
    /// </summary>
    private readonly ConcurrentDictionary<string, XmlDocument> cachedDocs
      = new ConcurrentDictionary<string, XmlDocument>(StringComparer.OrdinalIgnoreCase);

    public CachingConfigurationFileSystemProxy(BaseConfigurationFileSystemProxy innerProxy)
    {
      Assert.ArgumentNotNull(innerProxy, "innerProxy");

      this.innerProxy = innerProxy;
    }

    public override bool DirectoryExists(string relativeOrAbsoluteDirPath)
    {
      return this.innerProxy.DirectoryExists(relativeOrAbsoluteDirPath);
    }

    public override bool FileExists(string relativeOrAbsolutePath)
    {
      return this.innerProxy.FileExists(relativeOrAbsolutePath);
    }

    public override IReadOnlyCollection<string> GetDirectories(string relativeOrAbsoluteDirPath)
    {
      return this.innerProxy.GetDirectories(relativeOrAbsoluteDirPath);
    }

    public override IReadOnlyCollection<string> GetFiles(string relativeOrAbsoluteDirPath, string searchPattern)
    {
      return this.innerProxy.GetFiles(relativeOrAbsoluteDirPath, searchPattern);
    }

    public override bool IsHidden(string relativeOrAbsolutePath)
    {
      return this.innerProxy.IsHidden(relativeOrAbsolutePath);
    }

    public override string MapPath(string relativeOrAbsolutePath)
    {
      return this.innerProxy.MapPath(relativeOrAbsolutePath);
    }

    public override XmlDocument ReadXmlDocument(string relativeOrAbsolutePath)
    {
      Assert.ArgumentNotNullOrEmpty(relativeOrAbsolutePath, "relativeOrAbsolutePath");

      // GetOrAdd runs the inner read only when the key is missing. Under concurrent first access
      // the factory may run more than once, but only one result is stored. A failing inner read
      // throws here and caches nothing.
      var cachedDoc = this.cachedDocs.GetOrAdd(
        relativeOrAbsolutePath, 
        path => this.innerProxy.ReadXmlDocument(path));

      // The deep clone keeps the stored document untouched, because configuration building patches
      // the documents it reads.
      return (XmlDocument)cachedDoc.Clone();
    }
  }
}
