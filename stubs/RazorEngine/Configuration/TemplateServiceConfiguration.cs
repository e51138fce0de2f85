// Stand-in for RazorEngine's TemplateServiceConfiguration (the RazorEngine package is not served here).
using RazorEngine.Compilation.ReferenceResolver;

namespace RazorEngine.Configuration
{
  /// <summary>
  /// Settings of a <see cref="RazorEngine.Templating.RazorEngineService"/>.
  /// </summary>
  public class TemplateServiceConfiguration
  {
    /// <summary>
    /// Templates are compiled in memory here, so no temporary file is ever locked; kept for the callers.
    /// </summary>
    public bool DisableTempFileLocking { get; set; }

    /// <summary>
    /// Gives the assemblies a template is compiled against; by default the loaded ones.
    /// </summary>
    public IReferenceResolver ReferenceResolver { get; set; } = new CurrentAssembliesReferenceResolver();
  }
}
