using System;
using System.Windows.Input;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Common.Commands
{
  public static class CommandFactory
  {
    /// <summary>
    /// A command that runs the action; whether it can run is fixed at creation.
    /// </summary>
    public static ICommand MakeSimple(Action execute, bool canExecute)
    {
      Assert.ArgumentNotNull(execute, nameof(execute));
      return new SimpleCommand(execute, canExecute);
    }

    private class SimpleCommand : ICommand
    {
      private readonly bool canExecute;
      private readonly Action execute;

      public SimpleCommand(Action execute, bool canExecute)
      {
        this.execute = execute;
        this.canExecute = canExecute;
      }

      // Never raised: whether the command can run does not change.
      public event EventHandler CanExecuteChanged
      {
        add { }
        remove { }
      }

      public bool CanExecute(object parameter)
      {
        return this.canExecute;
      }

      public void Execute(object parameter)
      {
        this.execute();
      }
    }
  }
}
