/*
 * Defines how configuration elements are compared: a behavior creates the result document, then
 * processes elements once per DetectChangesMode.
 */
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public interface IProcessElementBehavior
    {
        XmlDocument CreateResultDocument(XmlElement source, XmlElement comparison);

        /// <summary>
        /// The returned ChildrenProcessing value tells the caller whether to descend into the
        /// element's children.
        /// </summary>
        ChildrenProcessing ProcessElement(XmlElement element, XmlElement comparisonRepository,
            XmlDocument resultDocument, DetectChangesMode detectMode);
    }

    public enum DetectChangesMode
    {
        Deleted,

        AddedModified
    }

    public enum ChildrenProcessing
    {
        ProcessChildren,

        SkipChildren
    }
}
