/*
 * Merges patch XML into a target DOM node by handing each call to an XmlPatchHelper along with one
 * fixed namespace pair. Reader and DOM inputs are first wrapped in source adapters, so all three
 * Merge overloads reach the same MergeNodes call. The helper and namespaces are fixed in the
 * constructor.
 */
namespace Sitecore.Configuration.Building.Patching
{
  using System.Xml;

  public class XmlPatcher
  {
    private XmlPatchHelper xmlHelper;

    private XmlPatchNamespaces ns;

    /// <summary>
    /// This default uses a plain XmlPatchHelper with a new ElementIdentification, so no rule
    /// filtering applies.
    /// </summary>
    public XmlPatcher(string setNamespace, string patchNamespace) : this(setNamespace, patchNamespace, new XmlPatchHelper(new ElementIdentification()))
    {
    }

    public XmlPatcher(string setNamespace, string patchNamespace, XmlPatchHelper xmlHelper)
      : this(new XmlPatchNamespaces { SetNamespace = setNamespace, PatchNamespace = patchNamespace }, xmlHelper)
    {
    }

    public XmlPatcher(XmlPatchNamespaces ns, XmlPatchHelper xmlHelper)
    {
      this.ns = ns;
      this.xmlHelper = xmlHelper;
    }

    protected XmlPatchHelper XmlHelper
    {
      get
      {
        return this.xmlHelper;
      }
    }

    public void Merge(XmlNode target, IXmlElement patch)
    {
      this.XmlHelper.MergeNodes(target, patch, this.ns);
    }

    public void Merge(XmlNode target, XmlReader reader)
    {
      this.XmlHelper.MergeNodes(target, new XmlReaderSource(reader), this.ns);
    }

    public void Merge(XmlNode target, XmlNode patch)
    {
      // A DOM patch wrapped here has an empty source name.
      this.XmlHelper.MergeNodes(target, new XmlDomSource(patch), this.ns);
    }
  }
}
