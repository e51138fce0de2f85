namespace Sitecore.ExpressMigration.Tests.SqlServerStub
{
  using System.Linq;
  using Sitecore.ExpressMigration.Stubs.SqlServer;
  using Xunit;

  /// <summary>
  /// The T-SQL-only forms the code sends that the provider tests do not reach (SELECT TOP, TRUNCATE TABLE).
  /// </summary>
  public class TSqlRewriterTests
  {
    [Theory]
    [InlineData("SELECT TOP 10 [Id] FROM [Field] WHERE [Id] > @lastId ORDER BY [Id]", "SELECT  [Id] FROM [Field] WHERE [Id] > @lastId ORDER BY [Id] LIMIT 10;\n")]
    [InlineData("SELECT TOP 0 * FROM [aspnet_Users]", "SELECT  * FROM [aspnet_Users] LIMIT 0;\n")]
    [InlineData("TRUNCATE TABLE [FieldData]", "DELETE FROM [FieldData];\n")]
    [InlineData("SELECT 'TOP @ID; END' FROM [x] WHERE [y] = @ID -- @id", "SELECT 'TOP @ID; END' FROM [x] WHERE [y] = @Id;\n")]
    public void Rewrite_GivesSqlite(string sql, string expected)
    {
      var steps = TSqlRewriter.Rewrite(sql, new[] { "lastId", "Id" });

      Assert.Equal(expected, steps.Single().Sql);
    }

    [Fact]
    public void Rewrite_TurnsIfExistsIntoAConditionalStep()
    {
      var steps = TSqlRewriter.Rewrite("IF EXISTS (SELECT [ID] FROM [Items] WHERE [ID] = @id) BEGIN DELETE FROM [Items] WHERE [ID] = @id; END; INSERT INTO [Items] (ID) VALUES (@id);", new[] { "id" });

      Assert.Equal(2, steps.Count);
      Assert.Equal("SELECT EXISTS (SELECT [ID] FROM [Items] WHERE [ID] = @id)", steps[0].Condition);
      Assert.Equal("DELETE FROM [Items] WHERE [ID] = @id;\n", steps[0].Body.Single().Sql);
      Assert.Equal("INSERT INTO [Items] (ID) VALUES (@id);\n", steps[1].Sql);
    }
  }
}
