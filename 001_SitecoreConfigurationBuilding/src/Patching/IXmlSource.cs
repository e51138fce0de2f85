/*
 * Exposes the name of the source that an XML item comes from.
 */
namespace Sitecore.Configuration.Building.Patching
{
  public interface IXmlSource
  {
    string SourceName { get; }
  }
}
