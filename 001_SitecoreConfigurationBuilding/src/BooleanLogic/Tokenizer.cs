/*
 * Turns a rule statement into tokens by scanning it one character at a time. Whitespace is
 * skipped, and "(", ")" and "!" each become a token on their own. Any other run of characters is a
 * word, which GetWordToken maps to And, Or, True or False. An empty or all-blank statement gives
 * an empty list.
 */
namespace Sitecore.Configuration.Building.BooleanLogic
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Splits a rule statement such as "(ContentManagement or Standalone) and !Processing" into
  /// tokens. A value name becomes True when it is one of the defined values (ignoring case),
  /// otherwise False.
  /// </summary>
  public class Tokenizer
  {
    private readonly string statement;

    private readonly string[] definedValues;

    public Tokenizer(string statement, string[] definedValues)
    {
      this.statement = statement;
      this.definedValues = definedValues;
    }

    public IReadOnlyList<Token> Tokenize()
    {
      var tokens = new List<Token>();
      var position = 0;
      while (position < this.statement.Length)
      {
        var current = this.statement[position];
        if (char.IsWhiteSpace(current))
        {
          position++;
          continue;
        }

        if (current == '(' || current == ')' || current == '!')
        {
          tokens.Add(current == '(' ? Token.OpenParenthesis : current == ')' ? Token.CloseParenthesis : Token.Not);
          position++;
          continue;
        }

        var start = position;
        // A word ends at whitespace or at "(", ")" or "!". So "a!b" gives a, Not, b, and "and"
        // counts only as a whole word.
        while (position < this.statement.Length && !char.IsWhiteSpace(this.statement[position]) && "()!".IndexOf(this.statement[position]) < 0)
        {
          position++;
        }

        tokens.Add(this.GetWordToken(this.statement.Substring(start, position - start)));
      }

      return tokens;
    }

    protected virtual Token GetWordToken(string word)
    {
      if (word.Equals("and", StringComparison.OrdinalIgnoreCase))
      {
        return Token.And;
      }

      if (word.Equals("or", StringComparison.OrdinalIgnoreCase))
      {
        return Token.Or;
      }

      // Any other word, including one with a typo, becomes False rather than an error.
      return this.definedValues.Contains(word, StringComparer.OrdinalIgnoreCase) ? Token.True : Token.False;
    }
  }
}
