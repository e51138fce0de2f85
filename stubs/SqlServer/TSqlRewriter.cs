// Stand-in for SQL Server's T-SQL dialect: turns the few T-SQL-only forms the code sends into SQLite SQL.
namespace Sitecore.ExpressMigration.Stubs.SqlServer
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  /// <summary>
  /// Rewrites a T-SQL command text into steps SQLite can run. Everything is passed on as written except:
  /// <c>IF [NOT] EXISTS (…) BEGIN … END</c> (becomes a conditional step: the condition is evaluated once,
  /// then the body runs or not), <c>DELETE alias FROM t AS alias …</c> (SQLite: <c>DELETE FROM t AS alias …</c>),
  /// <c>SELECT TOP n …</c> (SQLite: <c>SELECT … LIMIT n</c>), <c>TRUNCATE TABLE t</c> (SQLite: <c>DELETE FROM t</c>),
  /// and parameter references, which get the spelling of the bound parameter they match case-insensitively,
  /// as SQL Server matches them.
  /// </summary>
  public static class TSqlRewriter
  {
    /// <summary>
    /// Rewrites <paramref name="sql"/>. <paramref name="boundParameterNames"/> are the names of the parameters
    /// the command carries (with or without a leading <c>@</c>).
    /// </summary>
    public static IReadOnlyList<SqlStep> Rewrite(string sql, IEnumerable<string> boundParameterNames)
    {
      if (sql == null)
      {
        throw new ArgumentNullException(nameof(sql));
      }

      var bound = (boundParameterNames ?? Enumerable.Empty<string>()).Where(n => !string.IsNullOrEmpty(n)).Select(n => n.TrimStart('@', ':', '$')).ToList();
      var tokens = SqlTokenizer.Tokenize(sql);
      foreach (var token in tokens.Where(t => t.Kind == SqlTokenKind.Parameter))
      {
        var name = token.Text.Substring(1);
        if (!bound.Contains(name, StringComparer.Ordinal))
        {
          var match = bound.FirstOrDefault(b => string.Equals(b, name, StringComparison.OrdinalIgnoreCase));
          if (match != null)
          {
            token.Text = "@" + match;
          }
        }
      }

      var parser = new Parser(tokens);
      return parser.ParseBlock(false);
    }

    private sealed class Parser
    {
      private readonly List<SqlToken> tokens;

      private int position;

      public Parser(List<SqlToken> tokens)
      {
        this.tokens = tokens;
      }

      public List<SqlStep> ParseBlock(bool inBlock)
      {
        var steps = new List<SqlStep>();
        var batch = new StringBuilder();
        while (true)
        {
          this.SkipTrivia(true);
          if (this.position >= this.tokens.Count)
          {
            if (inBlock)
            {
              throw new NotSupportedException("The SQL Server stand-in found BEGIN without END.");
            }

            break;
          }

          var token = this.tokens[this.position];
          if (inBlock && token.IsWord("END"))
          {
            this.position++;
            break;
          }

          if (token.IsWord("IF"))
          {
            Flush(batch, steps);
            steps.Add(this.ParseIf());
            continue;
          }

          var statement = RewriteStatement(this.ReadStatement(inBlock));
          if (statement.Length > 0)
          {
            batch.Append(statement).Append(";\n");
          }
        }

        Flush(batch, steps);
        return steps;
      }

      private static void Flush(StringBuilder batch, List<SqlStep> steps)
      {
        if (batch.Length > 0)
        {
          steps.Add(new SqlStep(batch.ToString()));
          batch.Clear();
        }
      }

      private static string Join(IEnumerable<SqlToken> tokens)
      {
        // Comments become blanks, so nothing appended after a statement can end up inside one.
        return string.Concat(tokens.Select(t => t.Kind == SqlTokenKind.Comment ? " " : t.Text)).Trim();
      }

      private static string RewriteStatement(List<SqlToken> statement)
      {
        var words = statement.Where(t => !t.IsTrivia).ToList();
        if (words.Count == 0)
        {
          return string.Empty;
        }

        // TRUNCATE TABLE t -> DELETE FROM t
        if (words[0].IsWord("TRUNCATE") && words.Count > 1 && words[1].IsWord("TABLE"))
        {
          words[0].Text = "DELETE";
          words[1].Text = "FROM";
          return Join(statement);
        }

        // DELETE alias FROM t AS alias ... -> DELETE FROM t AS alias ...
        if (words[0].IsWord("DELETE") && words.Count > 2 && !words[1].IsWord("FROM") && words[2].IsWord("FROM"))
        {
          CheckDeleteFrom(words);
          statement.Remove(words[1]);
          return Join(statement);
        }

        // SELECT TOP n ... -> SELECT ... LIMIT n
        if (words[0].IsWord("SELECT") && words.Count > 2 && words[1].IsWord("TOP"))
        {
          var first = statement.IndexOf(words[1]);
          var last = statement.IndexOf(words[2]);
          if (words[2].Text == "(")
          {
            last = FindClosingParenthesis(statement, last);
          }

          var limit = Join(statement.Skip(first + 1).Take(last - first));
          statement.RemoveRange(first, last - first + 1);
          var rest = statement.Skip(first).FirstOrDefault(t => !t.IsTrivia);
          if (rest != null && (rest.IsWord("PERCENT") || rest.IsWord("WITH")))
          {
            throw new NotSupportedException("The SQL Server stand-in does not support TOP … PERCENT or WITH TIES.");
          }

          return Join(statement) + " LIMIT " + limit;
        }

        return Join(statement);
      }

      /// <summary>
      /// Only the form the code uses: one table after FROM, optionally with the alias the DELETE names.
      /// </summary>
      private static void CheckDeleteFrom(List<SqlToken> words)
      {
        var target = Unquote(words[1].Text);
        var index = 3;
        var table = ReadName(words, ref index);
        string alias = null;
        if (index < words.Count && words[index].IsWord("AS"))
        {
          index++;
        }

        if (index < words.Count && !words[index].IsWord("WHERE") && (words[index].Kind == SqlTokenKind.Word || words[index].Kind == SqlTokenKind.QuotedName))
        {
          alias = Unquote(words[index].Text);
          index++;
        }

        var named = alias ?? table;
        if (!string.Equals(target, named, StringComparison.OrdinalIgnoreCase) || (index < words.Count && !words[index].IsWord("WHERE")))
        {
          throw new NotSupportedException("The SQL Server stand-in supports DELETE alias FROM only with one table named by that alias.");
        }
      }

      private static string ReadName(List<SqlToken> words, ref int index)
      {
        string name = null;
        while (index < words.Count && (words[index].Kind == SqlTokenKind.Word || words[index].Kind == SqlTokenKind.QuotedName))
        {
          name = Unquote(words[index].Text);
          index++;
          if (index < words.Count && words[index].Text == ".")
          {
            index++;
            continue;
          }

          break;
        }

        return name;
      }

      private static string Unquote(string name)
      {
        return name.Length > 1 && (name[0] == '[' || name[0] == '"') ? name.Substring(1, name.Length - 2) : name;
      }

      private static int FindClosingParenthesis(List<SqlToken> tokens, int open)
      {
        var depth = 0;
        for (var i = open; i < tokens.Count; i++)
        {
          if (tokens[i].Text == "(")
          {
            depth++;
          }
          else if (tokens[i].Text == ")" && --depth == 0)
          {
            return i;
          }
        }

        throw new NotSupportedException("The SQL Server stand-in found an unclosed parenthesis.");
      }

      private SqlStep ParseIf()
      {
        this.position++;
        this.SkipTrivia(false);
        var negate = false;
        if (this.Current.IsWord("NOT"))
        {
          negate = true;
          this.position++;
          this.SkipTrivia(false);
        }

        if (!this.Current.IsWord("EXISTS"))
        {
          throw new NotSupportedException("The SQL Server stand-in supports IF only as IF [NOT] EXISTS (…).");
        }

        this.position++;
        this.SkipTrivia(false);
        if (this.Current.Text != "(")
        {
          throw new NotSupportedException("The SQL Server stand-in expects ( after IF EXISTS.");
        }

        var close = FindClosingParenthesis(this.tokens, this.position);
        var condition = (negate ? "SELECT NOT EXISTS " : "SELECT EXISTS ") + Join(this.tokens.Skip(this.position).Take(close - this.position + 1));
        this.position = close + 1;
        this.SkipTrivia(false);

        List<SqlStep> body;
        if (this.Current.IsWord("BEGIN"))
        {
          this.position++;
          body = this.ParseBlock(true);
        }
        else
        {
          var statement = RewriteStatement(this.ReadStatement(false));
          body = new List<SqlStep> { new SqlStep(statement + ";\n") };
        }

        return new SqlStep(condition, body);
      }

      private SqlToken Current
      {
        get
        {
          return this.position < this.tokens.Count ? this.tokens[this.position] : SqlToken.End;
        }
      }

      private void SkipTrivia(bool alsoSemicolons)
      {
        while (this.position < this.tokens.Count && (this.tokens[this.position].IsTrivia || (alsoSemicolons && this.tokens[this.position].Text == ";")))
        {
          this.position++;
        }
      }

      /// <summary>
      /// Reads up to the next top-level ';' (consumed), or, inside BEGIN … END, up to the block's END (not consumed).
      /// </summary>
      private List<SqlToken> ReadStatement(bool inBlock)
      {
        var statement = new List<SqlToken>();
        var parentheses = 0;
        var cases = 0;
        while (this.position < this.tokens.Count)
        {
          var token = this.tokens[this.position];
          if (parentheses == 0 && token.Text == ";")
          {
            this.position++;
            break;
          }

          if (token.Text == "(")
          {
            parentheses++;
          }
          else if (token.Text == ")")
          {
            parentheses--;
          }
          else if (token.IsWord("CASE"))
          {
            cases++;
          }
          else if (token.IsWord("END"))
          {
            if (cases == 0 && parentheses == 0 && inBlock)
            {
              break;
            }

            cases--;
          }

          statement.Add(token);
          this.position++;
        }

        return statement;
      }
    }
  }

  /// <summary>
  /// One step of a rewritten command: either SQL to run as it is, or a condition (a query giving 0 or 1)
  /// with the steps to run when it gives 1.
  /// </summary>
  public sealed class SqlStep
  {
    public SqlStep(string sql)
    {
      this.Sql = sql;
    }

    public SqlStep(string condition, IReadOnlyList<SqlStep> body)
    {
      this.Condition = condition;
      this.Body = body;
    }

    public string Sql { get; }

    public string Condition { get; }

    public IReadOnlyList<SqlStep> Body { get; }

    public bool IsConditional
    {
      get
      {
        return this.Condition != null;
      }
    }
  }
}
