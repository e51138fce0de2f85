/*
 * Moves a list field's items XML out of the item's shared parameters field and into each
 * language's unversioned localized parameters field. UpdateListItemsLocation acts only on items
 * whose field link names one of the known list types and which have at least one language with a
 * revision field. It parses the parameters and finds the Items (or loc_items) element and the
 * SelectedValue element. It copies them into every localized field that lacks Items, creating that
 * field row when absent, then strips them from the shared value. The parse helpers wrap values in
 * a synthetic <r> root and can repair malformed text inside value and item elements.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Sitecore.ExpressMigration.Core.Data;
using Sitecore.ExpressMigration.Core.Data.Items;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Extensions;

namespace Sitecore.ExpressMigration.Wffm.Strategy
{
  /// <summary>
  /// Strategy implementation for "List" field type.
  /// </summary>
  public class ListFieldStrategy : IListFieldStrategy
  {
    private static readonly ID FieldLinkFieldId = new ID("{35C76A0B-B630-458C-AECC-1D62C50D24FC}");
    private static readonly List<string> ListTypes = new List<string>
    {
      "{CDD533E2-918A-4BE3-A12F-83A8580363F7}",
      "{C6D97C39-23B5-4B7E-AFC7-9F41795533C6}",
      "{0FAE4DE2-5C37-45A6-B474-9E3AB95FF452}",
      "{E994EAE0-EDB0-4D89-B545-FEBEF07DD7CD}"
    };

    private static readonly ID LocalizedParametersFieldId = new ID("{26CDC7C2-5307-4591-A7F9-5C034A05630A}");
    private static readonly ID ParametersFieldId = new ID("{358E7AA0-E3E6-4EF6-92DF-EC1301737B50}");
    private static readonly ID RevisionFieldId = new ID("{8CDC337E-A112-42FB-BBB4-4143751E123F}");

    /// <summary>
    /// Escapes the inner text of any value or item element that does not parse as XML on its own,
    /// leaving well-formed ones untouched; the regex has no Singleline option, so elements whose
    /// text spans a newline are not matched.
    /// </summary>
    private static string FixInvalidXml(string text)
    {
      var builder = new StringBuilder(text);
      var matches = Regex.Matches(text, @"<value>(.*?)</value>|<item>(.*?)</item>", RegexOptions.IgnoreCase);
      // Walks matches from last to first so that replacing one match, which can change the text
      // length, does not shift the indexes of matches still to be processed.
      for (var i = matches.Count - 1; i >= 0; i--)
      {
        var match = matches[i];
        var matchAll = match.Value;
        // Group 1 holds the text of a value element and group 2 that of an item element; exactly
        // one succeeds per match.
        var matchText = match.Groups[1].Success ? match.Groups[1] : match.Groups[2];

        var doc = ParseXmlOrDefault(matchAll);
        if (doc == null)
        {
          var sb = new StringBuilder();
          using (var writer = new XmlTextWriter(new StringWriter(sb)))
          {
            writer.WriteString(matchText.Value);
          }

          // XmlTextWriter.WriteString escapes the text, e.g. "a<b" becomes "a&lt;b".
          builder = builder.Remove(matchText.Index, matchText.Length).Insert(matchText.Index, sb.ToString());
        }
      }

      return builder.ToString();
    }

    /// <summary>
    /// Returns the first child of the root whose local name matches case-insensitively, or null
    /// when there is no root or no such child.
    /// </summary>
    private static XElement GetRootChild(XDocument document, string name)
    {
      var root = document.Root;
      return root?.Elements().FirstOrDefault(e => e.Name.LocalName.EqualsOrdinalIgnoreCase(name));
    }

    /// <summary>
    /// Wrapping in &lt;r&gt; lets a value with several top-level elements, or none, parse as one
    /// document; if the repaired text is still invalid, XDocument.Parse throws to the caller.
    /// </summary>
    private static XDocument LoadFieldXml(string fieldValue)
    {
      fieldValue = $"<r>{fieldValue}</r>";
      return ParseXmlOrDefault(fieldValue) ?? XDocument.Parse(FixInvalidXml(fieldValue));
    }

    private static XDocument ParseXmlOrDefault(string text)
    {
      try
      {
        return XDocument.Parse(text);
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Strips the synthetic root added by LoadFieldXml: "&lt;r&gt;&lt;a/&gt;&lt;/r&gt;" has length
    /// 11, so Substring(3, 4) yields "&lt;a/&gt;"; an empty root serializes as "&lt;r /&gt;"
    /// (length 5) and gives an empty string.
    /// </summary>
    private static string RootToString(XDocument document)
    {
      var text = document.ToString(SaveOptions.DisableFormatting);
      if (text.Length <= 7)
      {
        return string.Empty;
      }

      return text.Substring(3, text.Length - 7);
    }

    #region IListFieldStrategy members

    public void UpdateListItemsLocation(ItemRecord item)
    {
      Assert.ArgumentNotNull(item, nameof(item));

      var parameters = item.Fields.GetSharedField(ParametersFieldId);
      if (string.IsNullOrEmpty(parameters?.Value))
      {
        return;
      }

      var fieldType = item.Fields.GetSharedField(FieldLinkFieldId)?.Value;
      if (!ListTypes.Contains(fieldType))
      {
        return;
      }

      // Only languages that have a revision field get a localized copy; with none the shared value
      // is left unchanged.
      var langsWithRevision = item.Fields.GetAllById(RevisionFieldId).Select(f => f.Language).Distinct().ToList();
      if (langsWithRevision.Count == 0)
      {
        return;
      }

      var document = LoadFieldXml(parameters.Value);
      var itemsNode = GetRootChild(document, "Items") ?? GetRootChild(document, "loc_items");
      if (itemsNode == null)
      {
        return;
      }

      itemsNode.Name = "Items";
      var selected = GetRootChild(document, "SelectedValue");
      foreach (var language in langsWithRevision)
      {
        var field = item.Fields.GetUnversionedField(LocalizedParametersFieldId, language);
        if (field == null)
        {
          field = new FieldRow
          {
            Id = ID.NewId(),
            Created = parameters.Created,
            FieldId = LocalizedParametersFieldId,
            FieldType = FieldRowType.Unversioned,
            Updated = parameters.Updated,
            Language = language
          };

          item.Fields.Add(field);
        }

        var fieldDocument = LoadFieldXml(field.Value);
        if (GetRootChild(fieldDocument, "Items") == null)
        {
          // The element still belongs to the shared document, so LINQ to XML adds a clone here,
          // and each language gets its own copy; a null selected is ignored by Add.
          fieldDocument.Root?.Add(itemsNode);
          fieldDocument.Root?.Add(selected);
          field.Value = RootToString(fieldDocument);
        }
      }

      // Removal runs after the loop so every language is served from the same source element
      // before it leaves the shared parameters.
      itemsNode.Remove();
      selected?.Remove();
      parameters.Value = RootToString(document);
    }

    #endregion
  }
}
