// Stand-in for SQL Server's T-SQL dialect: splits command text into tokens for TSqlRewriter.
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using System;
  using System.Collections.Generic;

  public enum SqlTokenKind
  {
    Space,
    Comment,
    Word,
    QuotedName,
    String,
    Parameter,
    Number,
    Symbol
  }

  public sealed class SqlToken
  {
    public static readonly SqlToken End = new SqlToken(SqlTokenKind.Space, string.Empty);

    public SqlToken(SqlTokenKind kind, string text)
    {
      this.Kind = kind;
      this.Text = text;
    }

    public SqlTokenKind Kind { get; }

    public string Text { get; set; }

    public bool IsTrivia
    {
      get
      {
        return this.Kind == SqlTokenKind.Space || this.Kind == SqlTokenKind.Comment;
      }
    }

    public bool IsWord(string word)
    {
      return this.Kind == SqlTokenKind.Word && string.Equals(this.Text, word, StringComparison.OrdinalIgnoreCase);
    }

    public override string ToString()
    {
      return this.Kind + ":" + this.Text;
    }
  }

  /// <summary>
  /// Knows the lexical forms both dialects share: '…' strings ('' inside), [..] and "…" names, -- and /* */
  /// comments, @name parameters, words, numbers; everything else is a one-character symbol.
  /// </summary>
  public static class SqlTokenizer
  {
    public static List<SqlToken> Tokenize(string sql)
    {
      var tokens = new List<SqlToken>();
      var i = 0;
      while (i < sql.Length)
      {
        var c = sql[i];
        var start = i;
        SqlTokenKind kind;
        if (char.IsWhiteSpace(c))
        {
          while (i < sql.Length && char.IsWhiteSpace(sql[i]))
          {
            i++;
          }

          kind = SqlTokenKind.Space;
        }
        else if (c == '-' && Next(sql, i) == '-')
        {
          while (i < sql.Length && sql[i] != '\n')
          {
            i++;
          }

          kind = SqlTokenKind.Comment;
        }
        else if (c == '/' && Next(sql, i) == '*')
        {
          var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
          i = end < 0 ? sql.Length : end + 2;
          kind = SqlTokenKind.Comment;
        }
        else if (c == '\'' || c == '"' || c == '[')
        {
          // An unclosed quote or bracket runs to the end of the text as one token, where SQL
          // Server reports an unclosed quotation mark.
          var close = c == '[' ? ']' : c;
          i++;
          while (i < sql.Length)
          {
            if (sql[i] == close)
            {
              if (Next(sql, i) == close)
              {
                i += 2;
                continue;
              }

              i++;
              break;
            }

            i++;
          }

          kind = c == '\'' ? SqlTokenKind.String : SqlTokenKind.QuotedName;
        }
        else if (c == '@' && IsWordStart(Next(sql, i)))
        {
          i++;
          while (i < sql.Length && IsWordPart(sql[i]))
          {
            i++;
          }

          kind = SqlTokenKind.Parameter;
        }
        else if (IsWordStart(c))
        {
          while (i < sql.Length && IsWordPart(sql[i]))
          {
            i++;
          }

          kind = SqlTokenKind.Word;
        }
        else if (char.IsDigit(c))
        {
          while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.'))
          {
            i++;
          }

          kind = SqlTokenKind.Number;
        }
        else
        {
          i++;
          kind = SqlTokenKind.Symbol;
        }

        tokens.Add(new SqlToken(kind, sql.Substring(start, i - start)));
      }

      return tokens;
    }

    private static char Next(string sql, int i)
    {
      return i + 1 < sql.Length ? sql[i + 1] : '\0';
    }

    private static bool IsWordStart(char c)
    {
      return char.IsLetter(c) || c == '_' || c == '#';
    }

    private static bool IsWordPart(char c)
    {
      return char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
    }
  }
}
