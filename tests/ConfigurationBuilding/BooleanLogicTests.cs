/*
 * Tests the role expression evaluator. Tokenizer splits a statement using the defined role names,
 * and Parser evaluates the tokens to a bool. The defined names are lowercase but the statements
 * are not, so names match regardless of case. Malformed statements throw
 * InvalidOperationException.
 */
namespace Sitecore.ExpressMigration.Tests.ConfigurationBuilding
{
  using System;

  using Sitecore.Configuration.Building.BooleanLogic;
  using Xunit;

  public class BooleanLogicTests
  {
    private static readonly string[] Defined = { "contentmanagement", "standalone" };

    [Theory]
    [InlineData("ContentManagement", true)]
    [InlineData("ContentDelivery or Processing", false)]
    [InlineData("ContentDelivery or !Processing", true)]
    // "and" binds tighter than "or"; parentheses group.
    [InlineData("ContentDelivery and Processing or Standalone", true)]
    [InlineData("ContentDelivery and (Processing or Standalone)", false)]
    public void StatementIsEvaluatedAgainstTheDefinedValues(string statement, bool expected)
    {
      // For example, "ContentDelivery and Processing or Standalone" is (false and false) or true,
      // which is true. With the parentheses it becomes false and (false or true), which is false.
      Assert.Equal(expected, new Parser(new Tokenizer(statement, Defined).Tokenize()).Parse());
    }

    /// <summary>
    /// The cases are an unclosed parenthesis, a trailing operator, and two names with no operator
    /// between them.
    /// </summary>
    [Theory]
    [InlineData("(Standalone")]
    [InlineData("Standalone and")]
    [InlineData("Standalone Processing")]
    public void MalformedStatementThrows(string statement)
    {
      Assert.Throws<InvalidOperationException>(() => new Parser(new Tokenizer(statement, Defined).Tokenize()).Parse());
    }
  }
}
