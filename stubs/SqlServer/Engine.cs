// Part of the SQL Server stand-in: runs the T-SQL that the project sends on a SQLite database.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>One statement's answer: a result set (Names, Kinds, Rows) or an affected-row count (-1: none).</summary>
sealed record Result(string[] Names, char[] Kinds, List<object[]> Rows, int Count);

sealed class Engine(SqliteConnection db)
{
    static readonly Regex Tokens = new Regex(@"'(?:[^']|'')*'|\[[^\]]*\]|\w+|\S");
    static readonly string[] Starts = { "insert", "update", "delete", "create", "if", "else", "begin", "end", ";" };
    string sql;
    List<Match> tokens;
    List<(string Name, object Value)> parameters;
    List<Result> results;

    public List<Result> Run(string text, List<(string, object)> values)
    {
        sql = Translate(text);
        tokens = Tokens.Matches(sql).ToList();
        parameters = values;
        results = new List<Result>();
        Block(0, tokens.Count);
        return results;
    }

    static string Translate(string text)
    {
        RegexOptions i = RegexOptions.IgnoreCase;
        text = Regex.Replace(text, @"with\s*\(\s*nolock\s*\)", "", i);
        text = Regex.Replace(text, @"\bisnull\s*\(", "ifnull(", i);
        text = Regex.Replace(text, @"\bgetdate\s*\(\s*\)", "strftime('%Y-%m-%d %H:%M:%f','now','localtime')", i);
        text = Regex.Replace(text, @"\bdelete\s+(?!from\b)", "delete from ", i);
        text = Regex.Replace(text, @"(?<![\w'])N'", "'");
        text = Regex.Replace(text, @"\bsys\.tables\b", "(select name from sqlite_master where type='table')", i);
        // sys.databases here is a one-column table of the .db file names in the data folder, so
        // only name can be read from it; SQL Server's sys.databases view has many more columns.
        return Regex.Replace(text, @"\bsys\.databases\b", match => "(select column1 as name from (values " + string.Join(",", Directory.GetFiles(Database.Folder, "*.db")
            .Select(file => $"('{Path.GetFileNameWithoutExtension(file).Replace("'", "''")}')")) + "))", i);
    }

    string Word(int i) => i < tokens.Count ? tokens[i].Value.ToLowerInvariant() : "";

    string Text(int from, int to) => sql.Substring(tokens[from].Index, tokens[to - 1].Index + tokens[to - 1].Length - tokens[from].Index);

    void Block(int i, int to)
    {
        while (i < to)
        {
            if (Word(i) == ";")
            {
                i++;
                continue;
            }
            if (Word(i) != "if")
            {
                int end = StatementEnd(i, to);
                Statement(Text(i, end), Word(i));
                i = end;
                continue;
            }
            // IF [NOT] EXISTS (...) BEGIN ... END [ELSE BEGIN ... END]
            bool negate = Word(i + 1) == "not";
            // Only an EXISTS or NOT EXISTS test is read as the condition, and its parenthesised
            // query runs as a single SQLite select; SQL Server's IF accepts any Boolean
            // expression.
            int open = i + (negate ? 3 : 2), close = open;
            for (int depth = 0; close < to; close++)
            {
                depth += Word(close) == "(" ? 1 : Word(close) == ")" ? -1 : 0;
                if (depth == 0) break;
            }
            bool exists = Convert.ToInt64(Command("select exists" + Text(open, close + 1)).ExecuteScalar()) != 0;
            (int thenFrom, int thenTo, int next) = Body(close + 1, to);
            (int elseFrom, int elseTo) = (next, next);
            if (Word(next) == "else") (elseFrom, elseTo, next) = Body(next + 1, to);
            if (exists != negate) Block(thenFrom, thenTo); else Block(elseFrom, elseTo);
            i = next;
        }
    }

    (int, int, int) Body(int i, int to)
    {
        if (Word(i) != "begin")
        {
            int end = StatementEnd(i, to);
            return (i, end, end);
        }
        int j = i + 1;
        for (int depth = 1; j < to; j++)
        {
            depth += Word(j) == "begin" ? 1 : Word(j) == "end" ? -1 : 0;
            if (depth == 0) break;
        }
        return (i + 1, j, j + 1);
    }

    int StatementEnd(int i, int to)
    {
        int depth = 0;
        for (i++; i < to; i++)
        {
            depth += Word(i) == "(" ? 1 : Word(i) == ")" ? -1 : 0;
            if (depth == 0 && Starts.Contains(Word(i))) break;
        }
        return i;
    }

    SqliteCommand Command(string text)
    {
        SqliteCommand command = db.CreateCommand();
        command.CommandText = text;
        foreach ((string name, object value) in parameters) command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command;
    }

    void Statement(string text, string verb)
    {
        // CREATE DATABASE is recognised here only with a bracketed name and only opens an empty
        // NAME.db file, while SQL Server also accepts plain names and further options.
        Match create = Regex.Match(text, @"^create\s+database\s+\[(.*)\]$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (create.Success)
        {
            Database.Open(create.Groups[1].Value.Replace("]]", "]")).Dispose();
            return;
        }
        if (Regex.IsMatch(text, @"^create\s+table", RegexOptions.IgnoreCase))
        {
            // SQL Server's default collation ignores case
            text = Regex.Replace(text, @"char\s*\(\s*\d+\s*\)", "$0 collate nocase", RegexOptions.IgnoreCase);
        }
        using SqliteDataReader reader = Command(text).ExecuteReader();
        if (reader.FieldCount == 0)
        {
            results.Add(new Result(null, null, null, verb is "insert" or "update" or "delete" ? reader.RecordsAffected : -1));
            return;
        }
        string[] names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
        char[] kinds = Enumerable.Range(0, reader.FieldCount).Select(k => reader.GetDataTypeName(k).ToLowerInvariant() switch
        {
            string type when type.Contains("int") => 'i',
            string type when type.Contains("date") => 'd',
            string type when Regex.IsMatch(type, "num|dec|real|floa|doub") => 'f',
            _ => 'n'
        }).ToArray();
        List<object[]> rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        results.Add(new Result(names, kinds, rows, rows.Count));
    }
}
