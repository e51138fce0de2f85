/*
 * Renders an exception and its inner exceptions as indented text, one "FullTypeName: Message" line
 * per exception, recursing with three more spaces of indent per nesting level.
 */
using System;
using System.Text;
using JetBrains.Annotations;

namespace Sitecore.ExpressMigration.Core.Diagnostics
{
  public class ExceptionFormatter : IExceptionFormatter
  {
    [NotNull]
    private static readonly string NestedIndent = new string(' ', 3);

    public string ToShortReport(System.Exception exception)
    {
      Assert.ArgumentNotNull(exception, "exception");
      var result = new StringBuilder();
      PrintShortReport(result, exception, string.Empty);
      return result.ToString();
    }

    private void PrintShortReport(StringBuilder buffer, System.Exception exception, string indent)
    {
      buffer.AppendFormat("{0}{1}: {2}", indent, exception.GetType().FullName, exception.Message);
      buffer.AppendLine();

      // An AggregateException lists every member of InnerExceptions, and its own InnerException is
      // not followed on top of those; any other exception follows its single InnerException chain.
      var aggregateException = exception as AggregateException;
      if (aggregateException != null)
      {
        buffer.AppendFormat("{0}{1} Inner exceptions:", Environment.NewLine, indent);
        foreach (var nestedException in aggregateException.InnerExceptions)
        {
          buffer.AppendLine();
          PrintShortReport(buffer, nestedException, indent + NestedIndent);
        }
      }
      else if (exception.InnerException != null)
      {
        // For example, an InvalidOperationException "a" wrapping an ArgumentException "b" gives
        // the "a" line, a blank line, " Inner exception:", then "   System.ArgumentException: b".
        buffer.AppendFormat("{0}{1} Inner exception:{0}", Environment.NewLine, indent);
        PrintShortReport(buffer, exception.InnerException, indent + NestedIndent);
      }
    }
  }
}
