namespace Sitecore.Configuration.Building.BooleanLogic
{
  /// <summary>
  /// A token of a rule statement. Value names are already resolved to True or False.
  /// </summary>
  public enum Token
  {
    True,
    False,
    And,
    Or,
    Not,
    OpenParenthesis,
    CloseParenthesis
  }
}
