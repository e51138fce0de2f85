/*
 * The stored data for one item, kept in a dictionary keyed by the item's Guid. BaseTemplates is
 * not read by MetadataItemInfoProvider.
 */
using System;

namespace Sitecore.ExpressMigration.Metadata.Models
{
    public class ItemMetadata
    {
        public string BaseTemplates { get; set; }

        public string Hash { get; set; }

        public string Name { get; set; }

        public Guid ParentId { get; set; }

        public Guid TemplateId { get; set; }
    }
}
