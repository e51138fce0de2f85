/*
 * Contract for rendering template text against a model object into a string.
 */
namespace Sitecore.ExpressMigration.ExternalProxy.MigrationReporting
{
  public interface ITemplateCompiler
  {
    string CompileFile(string templateContent, object model);
  }
}
