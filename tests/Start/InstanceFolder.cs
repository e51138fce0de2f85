namespace Sitecore.ExpressMigration.Tests.Start
{
  using System;
  using System.IO;
  using Sitecore.ExpressMigration.Core.Data.Instance;

  /// <summary>
  /// An installed instance's website folder in a temp folder: a web.config with a sitecore section whose DataFolder
  /// setting names App_Data, and App_Config/Include. Its databases are named after the folder's name, so each
  /// instance has its own under the SQL Server stand-in.
  /// </summary>
  public sealed class InstanceFolder : IDisposable
  {
    public const string Namespaces = "xmlns:patch=\"http://www.sitecore.net/xmlconfig/\" xmlns:set=\"http://www.sitecore.net/xmlconfig/set/\"";

    public InstanceFolder(string name)
    {
      this.Name = name;
      this.Folder = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
      this.WriteFile("web.config", "<configuration><sitecore><settings><setting name=\"DataFolder\" value=\"App_Data\" /></settings></sitecore></configuration>");
      Directory.CreateDirectory(Path.Combine(this.Folder, "App_Config", "Include"));
      Directory.CreateDirectory(Path.Combine(this.Folder, "App_Data"));
    }

    public string Name { get; }

    public string Folder { get; }

    public void WriteFile(string relativePath, string content)
    {
      var path = Path.Combine(this.Folder, relativePath);
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllText(path, content);
    }

    public InstanceInfo CreateInstanceInfo(string version)
    {
      return new InstanceInfo
      {
        Version = version,
        WebsiteFolder = this.Folder,
        CoreConnectionString = $"Data Source=(local);Initial Catalog={this.Name}_core;Integrated Security=True",
        MasterConnectionString = $"Data Source=(local);Initial Catalog={this.Name}_master;Integrated Security=True"
      };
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
