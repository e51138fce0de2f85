// Stand-in for RazorEngine's IReferenceResolver (the RazorEngine package is not served here).
using System.Collections.Generic;

namespace RazorEngine.Compilation.ReferenceResolver
{
  public interface IReferenceResolver
  {
    /// <summary>
    /// Returns the assemblies the template of the given context is compiled against.
    /// </summary>
    IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null);
  }
}
