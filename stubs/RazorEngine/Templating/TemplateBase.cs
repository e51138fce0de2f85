// Stand-in for RazorEngine's TemplateBase<T> (the RazorEngine package is not served here).
using System.Net;
using System.Text;

namespace RazorEngine.Templating
{
  /// <summary>
  /// Base class of compiled templates: the generated Execute writes markup as is and HTML-encodes
  /// the values of @expressions.
  /// </summary>
  public abstract class TemplateBase<T>
  {
    private readonly StringBuilder output = new StringBuilder();

    public T Model { get; set; }

    public abstract void Execute();

    public void Write(object value)
    {
      this.output.Append(WebUtility.HtmlEncode(value?.ToString()));
    }

    public void WriteLiteral(string literal)
    {
      this.output.Append(literal);
    }

    /// <summary>
    /// Runs the template and returns what it wrote.
    /// </summary>
    public string Run()
    {
      this.Execute();
      return this.output.ToString();
    }
  }
}
