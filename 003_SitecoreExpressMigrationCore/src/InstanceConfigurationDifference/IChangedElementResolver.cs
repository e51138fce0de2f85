/*
 * Compares a document against a comparison document and returns the ChangedElement entries that
 * were found.
 */
using System.Collections.Generic;
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IChangedElementResolver
    {
        IReadOnlyCollection<ChangedElement> ResolveChangedElements(XmlDocument document, XmlDocument comparison);
    }
}
