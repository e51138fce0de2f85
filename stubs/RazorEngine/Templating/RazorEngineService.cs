// Stand-in for RazorEngine's RazorEngineService (the RazorEngine package is not served here): it turns
// the template into C# with System.Web.Razor and compiles that with CodeDom.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Razor;
using System.Web.Razor.Generator;

using Microsoft.CSharp;

using RazorEngine.Compilation.ReferenceResolver;
using RazorEngine.Configuration;

namespace RazorEngine.Templating
{
  public class RazorEngineService
  {
    private const string GeneratedNamespace = "RazorEngine.Dynamic";

    private readonly TemplateServiceConfiguration configuration;

    /// <summary>
    /// Compiled template types by template name and model type.
    /// </summary>
    private readonly Dictionary<string, Type> compiledTemplates = new Dictionary<string, Type>();

    private RazorEngineService(TemplateServiceConfiguration configuration)
    {
      this.configuration = configuration;
    }

    public static RazorEngineService Create(TemplateServiceConfiguration configuration)
    {
      return new RazorEngineService(configuration);
    }

    /// <summary>
    /// Compiles the template once per name and model type, then runs it over the model.
    /// </summary>
    public string RunCompile(string templateSource, string name, Type modelType, object model)
    {
      var key = name + "|" + modelType.AssemblyQualifiedName;
      Type templateType;
      if (!this.compiledTemplates.TryGetValue(key, out templateType))
      {
        templateType = this.Compile(templateSource, modelType);
        this.compiledTemplates[key] = templateType;
      }

      var template = Activator.CreateInstance(templateType);
      templateType.GetProperty("Model").SetValue(template, model);
      return (string)templateType.GetMethod("Run").Invoke(template, null);
    }

    private Type Compile(string templateSource, Type modelType)
    {
      using (var codeProvider = new CSharpCodeProvider())
      {
        var className = "Template_" + Guid.NewGuid().ToString("N");
        var modelTypeName = codeProvider.GetTypeOutput(new CodeTypeReference(modelType));
        var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
        {
          DefaultNamespace = GeneratedNamespace,
          DefaultClassName = className,
          DefaultBaseClass = $"{typeof(TemplateBase<>).Namespace}.TemplateBase<{modelTypeName}>",
          GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral")
        };
        // Only these three imports are added, and of the configuration only the ReferenceResolver
        // is read, whereas RazorEngine takes the imports from the configuration's Namespaces
        // setting.
        host.NamespaceImports.Add("System");
        host.NamespaceImports.Add("System.Linq");
        host.NamespaceImports.Add("System.Collections.Generic");

        GeneratorResults razorResults;
        using (var reader = new StringReader(templateSource))
        {
          razorResults = new RazorTemplateEngine(host).GenerateCode(reader);
        }

        if (!razorResults.Success)
        {
          var parserErrors = razorResults.ParserErrors.Select(e => $"{e.Location}: {e.Message}");
          // Parse errors give InvalidOperationException in this stub, unlike RazorEngine, which
          // throws TemplateParsingException.
          throw new InvalidOperationException("Unable to parse the template: " + string.Join("; ", parserErrors));
        }

        var parameters = new CompilerParameters { GenerateInMemory = true };
        var references = this.configuration.ReferenceResolver.GetReferences(new TypeContext(modelType));
        parameters.ReferencedAssemblies.AddRange(references.Select(r => r.GetFile()).Distinct().ToArray());

        var compilerResults = codeProvider.CompileAssemblyFromDom(parameters, razorResults.GeneratedCode);
        var errors = compilerResults.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
        if (errors.Any())
        {
          // Compile errors give InvalidOperationException here, unlike RazorEngine, which throws
          // TemplateCompilationException.
          throw new InvalidOperationException("Unable to compile the template: " + string.Join("; ", errors));
        }

        return compilerResults.CompiledAssembly.GetType(GeneratedNamespace + "." + className);
      }
    }
  }
}
