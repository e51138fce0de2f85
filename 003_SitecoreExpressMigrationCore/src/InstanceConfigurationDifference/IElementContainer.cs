/*
 * Wraps one configuration XmlElement for difference handling. It carries flags for ignoring
 * changes and preventing deletion, plus validation. It also resolves its parent container, its
 * unique attributes and XPaths with or without text criteria, and creates its definition in
 * another document.
 */
using System.Collections.Generic;
using System.Xml;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IElementContainer
    {
        bool CanNotBeDeleted { get; }
        
        XmlElement Element { get; }

        bool IgnoreElementChanges { get; }

        XmlElement CreateDefinition(XmlDocument ownerDocument);

        string ResolveDefinitionXpath(bool includeTextSearchCriteria);

        IElementContainer ResolveParentElementContainer();

        IEnumerable<string> ResolveUniqueAttributes();

        string ResolveXpath(bool includeTextSearchCriteria);

        bool Validate();
    }
}
