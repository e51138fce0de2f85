namespace Sitecore.ExpressMigration.Tests.Start
{
  using System;
  using System.IO;
  using System.Xml.Linq;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility;
  using Sitecore.ExpressMigration.ExternalProxy.InstanceConfiguration;

  /// <summary>
  /// The program's folder in a temp folder: the shipped App.config (built as Sitecore.ExpressMigration.exe.config)
  /// and the shipped App_Config/Include files, taken from the test output, plus the include files a test adds. The
  /// factory is built from it as ConfigBuilderBasedFactoryBuilder.Build() builds it from the program's config file.
  /// Two includes are always added: the local storage goes into this folder, and the localization service, which
  /// needs WPF, is replaced by <see cref="KeyLocalizationService"/>.
  /// </summary>
  public sealed class ProgramFolder : IDisposable
  {
    public const string ConfigFileName = "Sitecore.ExpressMigration.exe.config";

    public const string IncludeFolder = "App_Config/Include";

    public ProgramFolder()
    {
      this.Folder = Path.Combine(Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(this.Folder, IncludeFolder));
      File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName), this.ConfigFilePath);

      var shippedIncludes = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IncludeFolder);
      if (Directory.Exists(shippedIncludes))
      {
        foreach (var file in Directory.GetFiles(shippedIncludes, "*.config"))
        {
          File.Copy(file, Path.Combine(this.Folder, IncludeFolder, Path.GetFileName(file)));
        }
      }

      this.AddInclude(
        "zzz.Tests.config",
        "<configuration xmlns:patch=\"http://www.sitecore.net/xmlconfig/\" xmlns:set=\"http://www.sitecore.net/xmlconfig/set/\"><sitecore>" +
        "<settings><setting name=\"LocalStorage.ConnectionString\" set:value=\"Data Source=" + Path.Combine(this.Folder, "LocalStorage.db") + ";BinaryGUID=False\" /></settings>" +
        "<serviceLocator><LocalizationService patch:instead=\"LocalizationService\" type=\"" + typeof(KeyLocalizationService).AssemblyQualifiedName + "\" /></serviceLocator>" +
        "</sitecore></configuration>");
    }

    public string Folder { get; }

    public string ConfigFilePath => Path.Combine(this.Folder, ConfigFileName);

    public void AddInclude(string fileName, string content)
    {
      File.WriteAllText(Path.Combine(this.Folder, IncludeFolder, fileName), content);
    }

    /// <summary>
    /// Adds an include file from the test output, e.g. the SQL Server stand-in's SqlServerStandIn.config.
    /// </summary>
    public void AddIncludeFromOutput(string fileName)
    {
      File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), Path.Combine(this.Folder, IncludeFolder, fileName));
    }

    public IFactory BuildFactory()
    {
      var configuration = new SitecoreConfigurationBuilder().BuildConfiguration(this.ConfigFilePath);

      var document = new XDocument();
      using (var writer = document.CreateWriter())
      {
        configuration.WriteTo(writer);
      }

      return new SitecoreLikeFactory(document, new FixedFactoryExtender());
    }

    /// <summary>
    /// Builds the factory and sets the service locator from it, as App.OnStartup does.
    /// </summary>
    public IFactory Start()
    {
      var factory = this.BuildFactory();
      ServiceLocator.Container = factory.CreateObject<IServiceLocator>("serviceLocator");

      return factory;
    }

    public void Dispose()
    {
      try
      {
        Directory.Delete(this.Folder, true);
      }
      catch (IOException)
      {
      }
    }
  }
}
