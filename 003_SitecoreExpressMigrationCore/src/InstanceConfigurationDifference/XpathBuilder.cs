using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Core.InstanceConfigurationDifference
{
    /// <summary>
    /// Implementation for a component resolving xpath patterns based on definition of xml-elements.
    /// </summary>
    public class XpathBuilder: IXpathBuilder
    {
        /// <summary>
        /// Encodes text value to be used as criteria in Xpath.
        /// </summary>
        /// <param name="xpathValue">Text to be encoded.</param>
        /// <returns>Encoded text.</returns>
        protected string EncodeXpathValue(string xpathValue)
        {
            Assert.ArgumentNotNull(xpathValue, "xpathValue");

            // escape quotes...
            // http://stackoverflow.com/questions/3034174/using-an-xpath-expression-to-select-attribute-with-ending-string
            if (!xpathValue.Contains("'"))
                return "'" + xpathValue + "'";
            if (!xpathValue.Contains("\""))
                return "\"" + xpathValue + "\"";

            // containes both quotes, we have to escape some of them :)
            // concat('One", "'", 'Two', '"', "Three")
            string s = string.Copy(xpathValue);

            var sb = new StringBuilder("concat(");
            int step = 0;
            char[] testchar = new char[] { '\'', '"' };
            int pos;

            while ((pos = s.IndexOfAny(testchar)) != -1)
            {
                if (step > 0)
                    sb.Append(',');

                char c = s[pos];
                if (pos > 0)
                    sb.Append(string.Format("\"{0}\", ", s.Substring(0, pos)));

                // Each quote character is wrapped in the other quote kind, since XPath 1.0 string
                // literals have no escape syntax.
                char q = c == '"' ? '\'' : '"';
                sb.Append(q);
                sb.Append(c);
                sb.Append(q);

                // Each loop consumes text up to and including one quote; for a'b"c the result is
                // concat("a", "'","b", '"', "c").
                s = pos == s.Length - 1 ? string.Empty : s.Substring(pos + 1);
                step++;
            }
            // Trailing text after the last quote is added as a final double-quoted literal; it
            // contains no quotes at this point.
            if (!string.IsNullOrEmpty(s))
            {
                // Append remaining text if any
                sb.Append(string.Format(", \"{0}\"", s));
            }
            sb.Append(')');

            return sb.ToString();
        }

        /// <summary>
        /// Builds element definition using attributes to select unique
        /// element at the same level of DOM-tree.
        /// </summary>
        /// <param name="element">Element to build selection-criterias for.</param>
        /// <param name="attributes">Attributes to use in selection.</param>
        /// <param name="includeInnerText">True, to include search-criteria for inner xml text. False, not to.</param>
        /// <param name="skipAbsentAttributes">Skip attributes not defined in xml-element.</param>
        /// <returns>Search criteria to get unique element at the DOM-tree level.</returns>
        public virtual string BuildElementDefinitionXpath(XmlElement element, IEnumerable<string> attributes, bool includeInnerText, bool skipAbsentAttributes)
        {
            Assert.ArgumentNotNull(element, "element");
            Assert.ArgumentNotNull(attributes, "attributes");

            var definition = new StringBuilder(element.Name);

            foreach (var attributeName in attributes)
            {
                var attribute = element.Attributes[attributeName];
                if (attribute == null)
                {
                    if (!skipAbsentAttributes)
                    {
                        // Absent attributes become "[not(@name)]" only when requested, so the
                        // match excludes elements that do carry that attribute.
                        definition.Append(string.Format("[not(@{0})]", attributeName));
                    }

                    continue;
                }

                // Attribute values are encoded so quotes inside them cannot end the literal; "a"
                // with value x gives "[@a='x']".
                definition.Append(string.Format("[@{0}={1}]", attribute.Name, EncodeXpathValue(attribute.Value)));
            }

            if (!includeInnerText)
            {
                // Exclude inner xml text from selection criteria.
                return definition.ToString();
            }

            // Include inner xml text in selection criteria.
            var textValue = element.GetNodeTextValueOrNull();
            // Elements without a text value get no text predicate, so text is not constrained for
            // them.
            if (textValue != null)
            {
                definition.Append(string.Format("[text()={0}]", EncodeXpathValue(textValue)));
            }

            return definition.ToString();
        }

        /// <summary>
        /// Builds element definition using attributes to select unique
        /// element at the same level of DOM-tree.
        /// </summary>
        /// <param name="element">Element to build selection-criteria for.</param>
        /// <param name="includeAttributes">True, to include attributes when selection-criteria is generated. False, not to.</param>
        /// <param name="includeInnerText">True, to include search-criteria for inner xml text. False, not to.</param>
        /// <returns>Search criteria to get unique element at the DOM-tree level.</returns>
        public virtual string BuildElementDefinitionXpath(XmlElement element, bool includeAttributes, bool includeInnerText)
        {
            Assert.ArgumentNotNull(element, "element");

            // With attributes excluded only the element name and optional text are emitted, so
            // siblings with the same name all match.
            var attributes = includeAttributes ? element.GetAttributeNames() : Enumerable.Empty<string>();
            return this.BuildElementDefinitionXpath(element, attributes, includeInnerText, true);
        }

        /// <summary>
        /// Builds absolute xpath to find specified xml-element inside containing document.
        /// </summary>
        /// <param name="element">Element to build xpath for.</param>
        /// <param name="includeAttributes">True, to include attributes when selection-criteria is generated. False, not to.</param>
        /// <param name="includeInnerText">True, to include search-criteria for inner xml text. False, not to.</param>
        /// <returns>XPath-expression to select specified element from containing document.</returns>
        public virtual string BuildXpath(XmlElement element, bool includeAttributes, bool includeInnerText)
        {
            Assert.ArgumentNotNull(element, "element");

            var xpath = string.Format("/{0}", BuildElementDefinitionXpath(element, includeAttributes, includeInnerText));
            var parent = element.ParentNode;
            // Recursion ends at the document node or a detached element, producing an absolute
            // path from the top ancestor down.
            if (parent == null || parent.NodeType == XmlNodeType.Document)
            {
                return xpath;
            }

            // Only element nodes are supported as parents.
            Assert.IsTrue(parent.NodeType == XmlNodeType.Element, "Only xml element was expected as parent.");

            return string.Format("{0}{1}", BuildXpath((XmlElement)parent, includeAttributes, includeInnerText), xpath);
        }
    }
}
