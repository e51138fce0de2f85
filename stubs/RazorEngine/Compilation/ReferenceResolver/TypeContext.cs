// Stand-in for RazorEngine's TypeContext (the RazorEngine package is not served here).
using System;

namespace RazorEngine.Compilation.ReferenceResolver
{
  /// <summary>
  /// What a template is being compiled for.
  /// </summary>
  public class TypeContext
  {
    public Type ModelType { get; }

    public TypeContext(Type modelType)
    {
      this.ModelType = modelType;
    }
  }
}
