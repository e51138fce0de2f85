/*
 * Callback that receives the intermediate configuration document after each append.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.Data.Instance.Configuration
{
  public interface IConfigurationTraceEventsReceiver
  {
    void OnConfigurationAppended(XmlDocument intermediateResult);
  }
}
