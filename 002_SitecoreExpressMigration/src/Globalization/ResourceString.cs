/*
 * Wraps one string so that XAML element content sets Value directly.
 */
using System.Windows.Markup;

namespace Sitecore.ExpressMigration.Globalization
{
  [ContentProperty("Value")]
  public class ResourceString
  {
    public string Value { get; set; }
  }
}
