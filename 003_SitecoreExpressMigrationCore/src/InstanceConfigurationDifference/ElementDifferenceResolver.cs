/*
 * Compares two XML configuration elements and describes how they differ. Each element's attributes
 * are flattened into a sorted name-to-value map built from the helper's definition attributes,
 * setter attributes and inner patch elements. The intersection comparer then splits the attribute
 * names into source-only, shared and comparison-only sets, which become Added, Modified and
 * Deleted changes. The shallow equality check chains name, attribute map, position attribute,
 * optional inner text and inner patch-delete tests, while the whole-element check compares
 * serialized XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;
using Sitecore.ExpressMigration.Core.Helpers;
using Sitecore.ExpressMigration.Core.InstanceConfigurationDifference.Helpers;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    public class ElementDifferenceResolver : IElementDifferenceResolver
    {
        private readonly IConfigurationNodeHelper configurationNodeHelper;
        private readonly ICollectionIntersectionComparer intersectionComparer;
        
        /// <summary>
        /// Default wiring uses the concrete node helper and the unique-collection intersection
        /// comparer.
        /// </summary>
        public ElementDifferenceResolver() : this(new ConfigurationNodeHelper(), new UniqueCollectionIntersectionComparer())
        {
        }

        public ElementDifferenceResolver(IConfigurationNodeHelper configurationNodeHelper, ICollectionIntersectionComparer intersectionComparer)
        {
            Assert.ArgumentNotNull(configurationNodeHelper, nameof(configurationNodeHelper));
            Assert.ArgumentNotNull(intersectionComparer, nameof(intersectionComparer));
            
            this.configurationNodeHelper = configurationNodeHelper;
            this.intersectionComparer = intersectionComparer;
        }

        /// <summary>
        /// Source is treated as the newer side: source-only names become Added with the source
        /// value, and comparison-only names become Deleted with the comparison value. Shared names
        /// are reported as Modified, with the source value, only when the values differ. For
        /// example, source {a=1, b=2} against comparison {b=3, c=4} yields a Added "1", b Modified
        /// "2" and c Deleted "4".
        /// </summary>
        public virtual IEnumerable<AttributeChange> CompareAttributes(XmlElement source, XmlElement comparison)
        {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentNotNull(comparison, nameof(comparison));
            
            var sourceAttributes = GetOutputAttributes(source);
            var comparisonAttributes = GetOutputAttributes(comparison);
            
            var comparisonResult = intersectionComparer.CompareCollections(
                left: sourceAttributes.Select(a => a.Key), 
                right: comparisonAttributes.Select(a => a.Key));

            // Results are grouped as all Added, then Modified, then Deleted.
            var result = new List<AttributeChange>();
            result.AddRange(comparisonResult.LeftOnly.Select(a => new AttributeChange(a, GetAttributeValue(a, sourceAttributes), AttributeChangeType.Added)));

            foreach (var commonAttribute in comparisonResult.Intersect)
            {
                var sourceValue = GetAttributeValue(commonAttribute, sourceAttributes);
                var comparisonValue = GetAttributeValue(commonAttribute, comparisonAttributes);
                
                if (!sourceValue.EqualsOrdinal(comparisonValue))
                {
                    result.Add(new AttributeChange(commonAttribute, sourceValue, AttributeChangeType.Modified));
                }
            }
            
            result.AddRange(comparisonResult.RightOnly.Select(a => new AttributeChange(a, GetAttributeValue(a, comparisonAttributes), AttributeChangeType.Deleted)));
            
            return result;
        }

        /// <summary>
        /// Returns true when the texts match, so a false result signals a difference.
        /// </summary>
        public virtual bool CompareInnerText(XmlElement source, XmlElement comparison)
        {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentNotNull(comparison, nameof(comparison));

            var sourceInnerText = source.GetNodeTextValueOrNull();
            var comparisonInnerText = comparison.GetNodeTextValueOrNull();

            return sourceInnerText.EqualsOrdinal(comparisonInnerText);
        }
        
        /// <summary>
        /// Returns null when there is no change. If only the source has a position attribute, the
        /// result is Added. If only the comparison has one, the result is Deleted. If both have one
        /// but they differ, the result is Modified and carries the source name and value.
        /// </summary>
        public virtual AttributeChange ComparePositionAttribute(XmlElement source, XmlElement comparison)
        {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentNotNull(comparison, nameof(comparison));
            
            var sourceAttribute = this.configurationNodeHelper.GetPositionAttribute(source);
            var comparisonAttribute = this.configurationNodeHelper.GetPositionAttribute(comparison);

            if (sourceAttribute == null && comparisonAttribute == null)
            {
                return null;
            }

            if (sourceAttribute == null)
            {
                return new AttributeChange(comparisonAttribute.LocalName, comparisonAttribute.Value, AttributeChangeType.Deleted);
            }

            if (comparisonAttribute == null)
            {
                return new AttributeChange(sourceAttribute.LocalName, sourceAttribute.Value, AttributeChangeType.Added);
            }

            var areEqual = this.ComparePositionAttributes(sourceAttribute, comparisonAttribute);
            if (!areEqual)
            {
                return new AttributeChange(sourceAttribute.LocalName, sourceAttribute.Value, AttributeChangeType.Modified);
            }

            return null;
        }

        /// <summary>
        /// Stops at the first mismatch. Child elements are not compared except for whether each
        /// side contains an inner patch delete. The checkInnerText flag lets callers skip the text
        /// test.
        /// </summary>
        public virtual bool ElementsAreEqualExcludeDeep(XmlElement source, XmlElement comparison, bool checkInnerText)
        {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentNotNull(comparison, nameof(comparison));
            
            if (!source.Name.EqualsOrdinal(comparison.Name))
            {
                return false;
            }

            var sourceAttributes = GetOutputAttributes(source);
            var comparisonAttributes = GetOutputAttributes(comparison);

            // The count test is a cheap early exit. Because both maps are sorted by key,
            // SequenceEqual compares key/value pairs in the same key order regardless of the order
            // in which the attributes were written.
            if (sourceAttributes.Count != comparisonAttributes.Count ||
                !sourceAttributes.SequenceEqual(comparisonAttributes))
            {
                return false;
            }

            if (this.ComparePositionAttribute(source, comparison) != null)
            {
                return false;
            }
            
            if (checkInnerText && !this.CompareInnerText(source, comparison))
            {
                return false;
            }
            
            if (this.configurationNodeHelper.ContainsInnerPatchDelete(source) != this.configurationNodeHelper.ContainsInnerPatchDelete(comparison))
            {
                return false;
            }

            return true;
        }

        public virtual bool WholeElementsAreEqual(XmlElement source, XmlElement comparison)
        {

            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentNotNull(comparison, nameof(comparison));
            
            // A raw serialized comparison, so differences in attribute order or whitespace also
            // make the elements unequal.
            return source.OuterXml.EqualsOrdinal(comparison.OuterXml);
        }

        protected bool ComparePositionAttributes(XmlAttribute source, XmlAttribute comparison)
        {
            Assert.ArgumentNotNull(source, nameof(source));
            Assert.ArgumentNotNull(comparison, nameof(comparison));
            
            // Different attribute names mean inequality even when the values match.
            if (!source.LocalName.EqualsOrdinal(comparison.LocalName))
            {
                return false;
            }

            var areEqual = source.Value.EqualsOrdinal(comparison.Value);
            return areEqual;
        }
        
        /// <summary>
        /// Callers pass only names taken from the same map's keys through the comparer result, so a
        /// lookup miss breaks that contract and fails the assertion.
        /// </summary>
        protected string GetAttributeValue(string attributeName, SortedDictionary<string, string> attributes)
        {
            Assert.ArgumentNotNullOrEmpty(attributeName, nameof(attributeName));
            Assert.ArgumentNotNull(attributes, nameof(attributes));
            
            var value = "";
            
            var wasSuccedeed = attributes.TryGetValue(attributeName, out value);
            Assert.IsTrue(wasSuccedeed, "Couldn't get added source attribute value.");

            return value;
        }
        
        /// <summary>
        /// Sources are written in a fixed order: definition attributes, then setter attributes,
        /// then inner patches. A later source overwrites an earlier one with the same local name.
        /// For example, definition type="A" plus setter type="B" yields type="B". Keys are local
        /// names, so namespace prefixes do not produce separate entries.
        /// </summary>
        protected SortedDictionary<string, string> GetOutputAttributes(XmlElement element)
        {
            Assert.ArgumentNotNull(element, nameof(element));
            
            var result = new SortedDictionary<string, string>();

            this.AddAttributesToDictionary(configurationNodeHelper.GetDefinitionAttributes(element), result);
            this.AddAttributesToDictionary(configurationNodeHelper.GetSetterAttributes(element), result);
            
            var innerPatchElements = configurationNodeHelper.GetInnerPatchAttributes(element);
            foreach (var innerPatch in innerPatchElements)
            {
                var pair = this.GetPatchElementOutput(innerPatch);
                result[pair.Key] = pair.Value;
            }

            return result;
        }
        
        private void AddAttributesToDictionary(IEnumerable<XmlAttribute> attributes, SortedDictionary<string, string> dictionary)
        {
            foreach (var attribute in attributes)
            {
                // The indexer is used instead of Add so that duplicate local names overwrite
                // rather than throw.
                dictionary[attribute.LocalName] = attribute.Value;
            }
        }
        
        /// <summary>
        /// Turns an inner patch element into the attribute it sets. For example, an element with
        /// name="mode", no value attribute and inner text "on" yields ("mode", "on").
        /// </summary>
        private KeyValuePair<string, string> GetPatchElementOutput(XmlElement element)
        {
            var nameAttribute = element.Attributes["name"];
            Assert.IsNotNull(nameAttribute, "Couldn't retrieve the 'name' attribute value.");

            var attributeName = element.GetAttributeValueOrNull("name");
            Assert.IsNotNull(attributeName, "Couldn't retrieve attribute name to be patched.");

            // Prefer 'value' attribute, fallback to 'InnerText' if not defined.
            var attributeValue = element.GetAttributeValueOrNull("value") ?? element.InnerText;

            return new KeyValuePair<string, string>(attributeName, attributeValue);
        }
    }
}
