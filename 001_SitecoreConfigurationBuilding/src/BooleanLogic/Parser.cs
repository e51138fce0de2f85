/*
 * Evaluates a list of rule tokens to a single boolean by recursive descent. Parse resets the
 * shared position, then ParseOr calls ParseAnd, which calls ParseOperand, and all of them move the
 * same index forward through the tokens. Parentheses start a new ParseOr. For example, True Or
 * False And False becomes True | (False & False), which is True.
 */
namespace Sitecore.Configuration.Building.BooleanLogic
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Evaluates tokens of a rule statement. "!" binds tightest, then "and", then "or";
  /// parentheses group.
  /// </summary>
  public class Parser
  {
    private readonly IReadOnlyList<Token> tokens;

    private int position;

    public Parser(IReadOnlyList<Token> tokens)
    {
      this.tokens = tokens;
    }

    public bool Parse()
    {
      this.position = 0;
      var result = this.ParseOr();
      // Trailing tokens that no rule consumed are an error. For example, "True )" stops at the ")"
      // and throws instead of ignoring it.
      if (this.position != this.tokens.Count)
      {
        throw new InvalidOperationException(string.Format("Unexpected token '{0}' in the rule statement.", this.tokens[this.position]));
      }

      return result;
    }

    private bool ParseOr()
    {
      var result = this.ParseAnd();
      while (this.Accept(Token.Or))
      {
        // Both sides are parsed, so the whole statement is checked even when the result is known.
        result = this.ParseAnd() | result;
      }

      return result;
    }

    private bool ParseAnd()
    {
      var result = this.ParseOperand();
      while (this.Accept(Token.And))
      {
        // The operand is parsed before it is combined, so its tokens are always consumed even when
        // the result is already false.
        result = this.ParseOperand() & result;
      }

      return result;
    }

    private bool ParseOperand()
    {
      if (this.position == this.tokens.Count)
      {
        throw new InvalidOperationException("Unexpected end of the rule statement.");
      }

      var token = this.tokens[this.position++];
      switch (token)
      {
        case Token.True:
          return true;
        case Token.False:
          return false;
        case Token.Not:
          // "!" takes one operand only, so "!True and False" reads as (!True) and False. A run
          // such as "!!" nests.
          return !this.ParseOperand();
        case Token.OpenParenthesis:
          var result = this.ParseOr();
          if (!this.Accept(Token.CloseParenthesis))
          {
            throw new InvalidOperationException("A closing parenthesis is missing in the rule statement.");
          }

          return result;
        default:
          throw new InvalidOperationException(string.Format("Unexpected token '{0}' in the rule statement.", token));
      }
    }

    private bool Accept(Token token)
    {
      // The bounds check lets Accept report false at the end of the list instead of indexing past
      // it.
      if (this.position < this.tokens.Count && this.tokens[this.position] == token)
      {
        this.position++;
        return true;
      }

      return false;
    }
  }
}
