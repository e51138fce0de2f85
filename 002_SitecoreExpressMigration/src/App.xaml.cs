/*
 * Starts the WPF application with an en-US UI culture and ReactiveUI's WPF services registered. It
 * builds the dependency factory from the type named in the FactoryBuilderType app setting and
 * stores the factory's service locator. Once the locator supplies a logger, unhandled exceptions
 * are logged and the main window is built asynchronously through the initialize.mainWindow
 * pipeline. A factory failure shows a message box and shuts down with exit code 1; a main window
 * failure does the same with exit code 2.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Threading;
using System.Windows;
using log4net;
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Configuration.Factory;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Pipelines.InitializeMainWindow;
using Sitecore.ExpressMigration.Stubs.ReactiveUIWpf;

namespace Sitecore.ExpressMigration
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App
  {
    public App()
    {
      // Overriding operating system culture for the tool as it's not localized yet.
      Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);
      // ReactiveUI's WPF part: view activation for WhenActivated and the dispatcher as RxApp.MainThreadScheduler.
      Registrations.Register();

      ILogger logger = null;
      try
      {
        // The setting must hold a type name that Type.GetType can resolve. With throwOnError set,
        // an unresolvable name throws and lands in the catch below, and so does a type that does
        // not implement IFactoryBuilder.
        string builderType = ConfigurationManager.AppSettings["FactoryBuilderType"];
        Assert.IsNotNullOrEmpty(builderType, "The FactoryBuilderType settings is empty. Please check your App.config file.");

        Type builderClr = Type.GetType(builderType, throwOnError: true);
        IFactoryBuilder builder = (IFactoryBuilder)Activator.CreateInstance(builderClr);
        IFactory constructedFactory = builder.Build();

        // Now we can resolve dependencies.
        ServiceLocator.Container = constructedFactory.CreateObject<IServiceLocator>("serviceLocator");

        logger = ServiceLocator.Logger;
        InstallUnhandledExceptionHook(logger);
      }
      catch (Exception exception)
      {
        MessageBox.Show($"Unable to initialize factory. Exiting.{Environment.NewLine}Check logs for more details.", "Express Migration", 
          MessageBoxButton.OK, MessageBoxImage.Hand);

        // Shutdown sits in finally so the application still exits with code 1 even if logging
        // throws. log4net is called directly because the service locator's logger may not exist
        // yet.
        try
        {
          LogManager.GetLogger(typeof(App)).Error("Unable to initialize factory. Exiting..", exception);
        }
        finally
        {
          Shutdown(exitCode: 1);
        }
      }

      // Shutdown does not stop this method, so this check keeps the window pipeline from running
      // after a factory failure.
      if (logger != null)
      {
        InitializeWindowAsynchronously(logger);
      }
    }

    /// <summary>
    /// This method is async void and nothing awaits it, so every failure must be caught here and
    /// turned into a log entry, a message box and exit code 2.
    /// </summary>
    private async void InitializeWindowAsynchronously(ILogger logger)
    {
      try
      {
        var initArgs = new InitializeMainWindowArgs();
        await ServiceLocator.PipelineService.RunAsync("initialize.mainWindow", initArgs);

        MainWindow window = initArgs.MainWindow;
        Assert.IsNotNull(window, "Unable to resolve Main Window via pipeline.");

        window.Show();
      }
      catch (Exception exception)
      {
        logger.Error("Error during Main Window initialization. Exiting..", exception);

        MessageBox.Show($"Unable to resolve main window. Exiting.{Environment.NewLine}Check logs for more details.", "Express Migration",
          MessageBoxButton.OK, MessageBoxImage.Hand);

        Shutdown(exitCode: 2);
      }
    }

    private void InstallUnhandledExceptionHook(ILogger logger)
    {
      // The handler only logs. ExceptionObject is cast with as, so a thrown object that is not an
      // Exception is logged with a null exception.
      AppDomain.CurrentDomain.UnhandledException += (sender, eventArgs) =>
      {
        logger.Error("UNHANDLED EXCEPTION was raised. Tool is shutting down.", eventArgs.ExceptionObject as Exception);
      };
    }
  }
}
