/*
 * Maps a type name taken from configuration to a runtime Type.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
  public interface ITypeResolver
  {
    Type ResolveType(string typeName);
  }
}
