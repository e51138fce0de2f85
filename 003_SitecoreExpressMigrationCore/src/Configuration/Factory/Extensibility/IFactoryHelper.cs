/*
 * Callbacks that activators and initializers use: type resolution, settings, value conversion, and
 * object creation from a node or from a reference path.
 */
using System;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility
{
  public interface IFactoryHelper : ITypeResolver
  {
    ISettings Settings { get; }

    object ConvertObject(object value, Type targetType);
    object CreateObject(XElement node);
    object CreateObject(string path);
  }
}
