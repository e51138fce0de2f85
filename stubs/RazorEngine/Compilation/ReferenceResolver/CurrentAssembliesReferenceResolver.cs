// Stand-in for RazorEngine's default reference resolver (the RazorEngine package is not served here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace RazorEngine.Compilation.ReferenceResolver
{
  /// <summary>
  /// References the model's assembly and every assembly loaded in the current domain that has a file,
  /// one per assembly name.
  /// </summary>
  public class CurrentAssembliesReferenceResolver : IReferenceResolver
  {
    public IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null)
    {
      return new[] { context.ModelType.Assembly, typeof(CurrentAssembliesReferenceResolver).Assembly }
        .Concat(AppDomain.CurrentDomain.GetAssemblies())
        .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
        .GroupBy(a => a.GetName().Name)
        .Select(g => CompilerReference.From(g.First()))
        .Concat(includeAssemblies ?? Enumerable.Empty<CompilerReference>());
    }
  }
}
