/*
 * Groups the selection contexts of the core database, master database and files steps, and
 * disposes each one that is set, awaiting them one after another.
 */
using System.Threading.Tasks;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common
{
  public class SelectionAllStepsContext
  {
    public SelectionStepContext CoreDbContext { get; set; }

    public SelectionStepContext FilesContext { get; set; }

    public SelectionStepContext MasterDbContext { get; set; }

    /// <summary>
    /// Disposal order is core, master, files; a null slot is skipped.
    /// </summary>
    public async Task DisposeAsync()
    {
      if (CoreDbContext != null)
      {
        await CoreDbContext.DisposeAsync();
      }

      if (MasterDbContext != null)
      {
        await MasterDbContext.DisposeAsync();
      }

      if (FilesContext != null)
      {
        await FilesContext.DisposeAsync();
      }
    }
  }
}
