// Stand-in for RazorEngine's CompilerReference (the RazorEngine package is not served here).
using System.Reflection;

namespace RazorEngine.Compilation.ReferenceResolver
{
  /// <summary>
  /// An assembly a template is compiled against.
  /// </summary>
  public abstract class CompilerReference
  {
    public static CompilerReference From(Assembly assembly)
    {
      return new DirectAssemblyReference(assembly);
    }

    /// <summary>
    /// The file the compiler reads the reference from.
    /// </summary>
    public abstract string GetFile();

    public class DirectAssemblyReference : CompilerReference
    {
      public Assembly Assembly { get; }

      public DirectAssemblyReference(Assembly assembly)
      {
        this.Assembly = assembly;
      }

      public override string GetFile()
      {
        return this.Assembly.Location;
      }

      public override bool Equals(object obj)
      {
        return obj is DirectAssemblyReference other && other.Assembly == this.Assembly;
      }

      public override int GetHashCode()
      {
        return this.Assembly.GetHashCode();
      }
    }
  }
}
