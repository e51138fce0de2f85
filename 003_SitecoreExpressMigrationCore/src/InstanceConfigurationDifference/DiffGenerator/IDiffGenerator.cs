/*
 * Builds the diff node for an element container, with one method each for the added, deleted and
 * modified cases.
 */
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.DiffGenerator
{
    public interface IDiffGenerator
    {
        XmlNode GetAddedElementDiff(IElementContainer elementContainer);

        XmlNode GetDeletedElementDiff(IElementContainer elementContainer);

        XmlNode GetModifiedElementDiff(IElementContainer elementContainer);
    }
}
