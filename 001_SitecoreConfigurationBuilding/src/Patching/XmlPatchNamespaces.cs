/*
 * Carries the two namespace URIs that are passed together to the patch helper.
 */
namespace Sitecore.Configuration.Building.Patching
{
  public class XmlPatchNamespaces
  {
    public string PatchNamespace { get; set; }

    public string SetNamespace { get; set; }
  }
}
