/*
 * Pairs a step's built view with an optional async cleanup delegate; DisposeAsync awaits the
 * delegate if one was given and otherwise does nothing, leaving the view untouched.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace Sitecore.ExpressMigration.Wizard.Steps.Selection.Common
{
  public class SelectionStepContext
  {
    public Control View { get; }

    private SelectionStepAsyncDisposeAction DisposeAction { get; }

    public SelectionStepContext(Control view, SelectionStepAsyncDisposeAction disposeAction = null)
    {
      View = view;
      DisposeAction = disposeAction;
    }

    public async Task DisposeAsync()
    {
      if (DisposeAction != null)
      {
        await DisposeAction();
      }
    }
  }
}
