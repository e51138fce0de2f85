/*
 * Renders a Razor template string against a model object and returns the produced text. Each call
 * creates a new RazorEngine service with temp-file locking disabled and a reference resolver that
 * wraps the default one. The wrapper adds an explicit System.Runtime reference when some
 * referenced assembly depends on it but the default list does not include it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using RazorEngine;
using RazorEngine.Compilation.ReferenceResolver;
using RazorEngine.Configuration;
using RazorEngine.Templating;

using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.ExternalProxy.MigrationReporting
{
  public class RazorTemplateCompiler : ITemplateCompiler
  {
    public string CompileFile(string templateContent, object model)
    {
      Assert.ArgumentNotNullOrEmpty(templateContent, "templateContent");
      Assert.ArgumentNotNull(model, "model");

      var config = new TemplateServiceConfiguration() {DisableTempFileLocking = true};
      config.ReferenceResolver = new RazorReferenceResolver(config.ReferenceResolver);

      var razor = RazorEngineService.Create(config);
      // The template is compiled under the cache name "report" with the model's runtime type, then
      // run with that model.
      return razor.RunCompile(templateContent, "report", model.GetType(), model);
    }

    /// <summary>
    /// Passes through every reference from the default resolver and may add one more.
    /// System.Runtime is added when at least one direct assembly reference depends on it and none
    /// of the direct references is System.Runtime itself.
    /// </summary>
    private class RazorReferenceResolver : IReferenceResolver
    {
      private readonly IReferenceResolver defaultResolver;
      public RazorReferenceResolver(IReferenceResolver defaultResolver)
      {
        Assert.ArgumentNotNull(defaultResolver, "defaultResolver");
        this.defaultResolver = defaultResolver;
      }

      public IEnumerable<CompilerReference> GetReferences(
        TypeContext context, 
        IEnumerable<CompilerReference> includeAssemblies = null)
      {
        var hasExplicitSystemRuntime = false;
        AssemblyName systemRuntimeAssemblyName = null;
        var resultReferences = new List<CompilerReference>();
        foreach (var reference in this.defaultResolver.GetReferences(context, includeAssemblies))
        {
          var directReference = reference as CompilerReference.DirectAssemblyReference;
          if (directReference != null)
          {
            if (directReference.Assembly.GetName().Name == "System.Runtime")
            {
              hasExplicitSystemRuntime = true;
            }

            // The version to load is taken from the first direct reference that lists
            // System.Runtime among its dependencies. Later references do not change it.
            if (systemRuntimeAssemblyName == null)
            {
              systemRuntimeAssemblyName = directReference.Assembly.GetReferencedAssemblies()
                .FirstOrDefault(a => a.Name == "System.Runtime");
            }            
          }

          // Every reference is kept, including those that are not direct assembly references,
          // which skip the checks above.
          resultReferences.Add(reference);
        }

        if (!hasExplicitSystemRuntime && systemRuntimeAssemblyName != null)
        {
          resultReferences.Add(CompilerReference.From(Assembly.Load(systemRuntimeAssemblyName)));
        }
        
        // Distinct drops duplicate entries that may result from the default list and the added
        // reference.
        return resultReferences.Distinct();
      }
    }
  }
}
