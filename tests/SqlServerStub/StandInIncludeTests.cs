namespace Sitecore.ExpressMigration.Tests.SqlServerStub
{
  using System;
  using System.Collections.Specialized;
  using System.IO;
  using System.Xml;
  using System.Xml.Linq;
  using Sitecore.Configuration.Building;
  using Sitecore.ExpressMigration.Core.Configuration.Factory;
  using Sitecore.ExpressMigration.Core.Configuration.Factory.Extensibility;
  using Sitecore.ExpressMigration.Core.Database;
  using Sitecore.ExpressMigration.Core.Database.SqlServer;
  using Sitecore.ExpressMigration.Stubs.SqlServer;
  using Xunit;

  /// <summary>
  /// stubs/SqlServer/SqlServerStandIn.config applied to the object definitions it expects in App.config.
  /// </summary>
  public class StandInIncludeTests
  {
    private const string Section = @"<sitecore>
  <settings><setting name=""Other"" value=""1"" /></settings>
  <dataProviders>
    <sqlServerConnectionFactory type=""Sitecore.ExpressMigration.Core.Database.SqlServer.SqlServerConnectionFactory, Sitecore.ExpressMigration.Core"" singleInstance=""true"" />
    <bulkInsertFactory type=""Sitecore.ExpressMigration.Core.Database.SqlServer.RetryingSqlServerBulkInsertFactory, Sitecore.ExpressMigration.Core"" singleInstance=""true"">
      <param ref=""dataProviders/sqlServerConnectionFactory"" />
      <param type=""Sitecore.ExpressMigration.Core.Helpers.Retryer, Sitecore.ExpressMigration.Core""><param convertTo=""System.Int32"">0</param><param convertTo=""System.Int32"">1</param></param>
    </bulkInsertFactory>
  </dataProviders>
</sitecore>";

    [Fact]
    public void Include_SwapsBothFactoriesForTheStandIns()
    {
      var section = new XmlDocument();
      section.LoadXml(Section);
      var include = new XmlDocument();
      include.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStandIn.config"));
      new RuleBasedConfigPatcherFactory(new PredefinedRulesSource(new NameValueCollection()))
        .Create(section.DocumentElement)
        .ApplyPatch(include.SelectSingleNode("/configuration/sitecore"));

      var factory = new SitecoreLikeFactory(XDocument.Parse(section.OuterXml), new FixedFactoryExtender());
      var connections = factory.CreateObject<ISqlServerConnectionFactory>("dataProviders/sqlServerConnectionFactory");
      var bulkInsertFactory = factory.CreateObject<IBulkInsertFactory>("dataProviders/bulkInsertFactory");

      var standIn = Assert.IsType<SqliteSqlServerConnectionFactory>(connections);
      Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "SqlServer"), standIn.DatabaseFolder);
      Assert.IsType<SqliteBulkInsertFactory>(bulkInsertFactory);
      Assert.NotNull(bulkInsertFactory.CreateBulkInsert(StandInDatabase.Core));
      Assert.Equal(2, section.SelectNodes("/sitecore/dataProviders/*").Count);
    }
  }
}
