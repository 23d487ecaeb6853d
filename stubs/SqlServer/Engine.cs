// Part of the SQL Server stand-in: the databases, kept in SQLite, and the one place where the T-SQL that
// SQLite lacks is translated (multi-part names, CAST to smalldatetime, TOP WITH TIES, IDENTITY,
// nvarchar(max), binary literals and timestamp/rowversion columns).
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

public sealed class Result
{
    public List<Column> Columns;
    public List<object[]> Rows;
    public int RecordsAffected = -1;
    public int Command;
}

/// <summary>The databases under the data folder, created on first use.</summary>
public sealed class Catalog
{
    readonly string _dataFolder, _schemaFolder;
    readonly Dictionary<string, Database> _databases = new(StringComparer.OrdinalIgnoreCase);

    public Catalog(string dataFolder, string schemaFolder)
    {
        _dataFolder = dataFolder;
        _schemaFolder = schemaFolder;
        Directory.CreateDirectory(dataFolder);
    }

    public Database Open(string name)
    {
        if (!Regex.IsMatch(name, @"^[A-Za-z0-9_\-]+$"))
            throw new ArgumentException("the database name is not valid");
        lock (_databases)
        {
            // A database that does not exist yet is created here, from its schema script when
            // there is one, whereas SQL Server refuses a connection whose Initial Catalog does not
            // exist.
            if (!_databases.TryGetValue(name, out var database))
            {
                string script = _schemaFolder == null ? null : Path.Combine(_schemaFolder, name + ".sql");
                database = new Database(Path.Combine(_dataFolder, name + ".db"), File.Exists(script) ? File.ReadAllText(script) : null);
                _databases[name] = database;
            }
            return database;
        }
    }
}

public sealed class Database
{
    readonly SqliteConnection _connection;
    readonly Dictionary<string, Dictionary<string, string>> _declaredTypes = new(StringComparer.OrdinalIgnoreCase);

    public Database(string path, string script)
    {
        bool created = !File.Exists(path);
        _connection = new SqliteConnection($"Data Source={path};Pooling=False");
        _connection.Open();
        try
        {
            Run("CREATE TABLE IF NOT EXISTS __rowversion (v INTEGER NOT NULL); INSERT INTO __rowversion SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM __rowversion)");
            if (created && script != null)
            {
                // as sqlcmd runs it: batches separated by GO lines
                foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    foreach (string statement in SqlText.Split(batch))
                        Execute(statement, new Dictionary<string, object>(), false);
            }
        }
        catch
        {
            _connection.Dispose();
            if (created)
                File.Delete(path);
            throw;
        }
    }

    void Run(string sql)
    {
        using var command = _connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    /// <summary>Runs one statement; null when FMTONLY skips it.</summary>
    public Result Execute(string statement, IDictionary<string, object> parameters, bool formatOnly)
    {
        string sql = SqlText.Translate(statement, out int top, out bool withTies);
        string verb = Regex.Match(sql, @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
        if (formatOnly && verb != "SELECT" && verb != "WITH")
            return null;
        lock (this)
        {
            using var command = _connection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameter in parameters)
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            List<Column> columns;
            var rows = new List<object[]>();
            using (var reader = command.ExecuteReader())
            {
                if (reader.FieldCount == 0)
                {
                    reader.Close();
                    var match = Regex.Match(sql, @"^\s*CREATE\s+TABLE\s+(?:IF\s+NOT\s+EXISTS\s+)?(\[[^\]]+\]|\w+)", RegexOptions.IgnoreCase);
                    if (match.Success)
                        AddRowVersionTriggers(match.Groups[1].Value.Trim('[', ']'));
                    bool counted = verb == "INSERT" || verb == "UPDATE" || verb == "DELETE";
                    if (!counted)
                        _declaredTypes.Clear();
                    return new Result
                    {
                        RecordsAffected = counted ? reader.RecordsAffected : -1,
                        Command = verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0,
                    };
                }
                DataTable schema = reader.GetSchemaTable();
                while (!formatOnly && reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
                columns = Enumerable.Range(0, reader.FieldCount).Select(i => Describe(reader.GetName(i), schema.Rows[i], rows, i)).ToList();
            }
            if (top >= 0)
                rows = Top(rows, columns, sql, top, withTies);
            return new Result { Columns = columns, Rows = rows };
        }
    }

    /// <summary>The declared types of the columns of a table, such as nvarchar(50).</summary>
    Dictionary<string, string> DeclaredTypes(string table)
    {
        if (!_declaredTypes.TryGetValue(table, out var types))
        {
            types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using var command = _connection.CreateCommand();
            command.CommandText = $"PRAGMA table_info([{table}])";
            using var reader = command.ExecuteReader();
            while (reader.Read())
                types[reader.GetString(1)] = reader.GetString(2).ToLowerInvariant();
            _declaredTypes[table] = types;
        }
        return types;
    }

    void AddRowVersionTriggers(string table)
    {
        foreach (string column in DeclaredTypes(table).Where(t => t.Value == "timestamp" || t.Value == "rowversion").Select(t => t.Key))
        {
            foreach (string when in new[] { "INSERT", "UPDATE" })
            {
                // every INSERT and UPDATE gives the row a new, increasing 8-byte value
                Run($"CREATE TRIGGER [__rowversion_{when}_{table}_{column}] AFTER {when} ON [{table}] BEGIN " +
                    "UPDATE __rowversion SET v = v + 1; " +
                    $"UPDATE [{table}] SET [{column}] = (SELECT unhex(printf('%016X', v)) FROM __rowversion) WHERE rowid = NEW.rowid; END");
            }
        }
    }

    Column Describe(string name, DataRow schema, List<object[]> rows, int ordinal)
    {
        var column = new Column
        {
            Name = name,
            BaseTable = schema["BaseTableName"] as string,
            BaseColumn = schema["BaseColumnName"] as string,
            Key = schema["IsKey"] is true,
        };
        if (column.BaseColumn == null)
            column.BaseTable = null;
        string declared = null;
        if (!column.Expression)
            DeclaredTypes(column.BaseTable).TryGetValue(column.BaseColumn, out declared);
        if (string.IsNullOrEmpty(declared))
        {
            Infer(column, rows.Select(r => r[ordinal]).Where(v => v is not DBNull).ToList());
            return column;
        }
        var match = Regex.Match(declared, @"^\s*(\w+)\s*(?:\(\s*(\d+))?");
        int length = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
        switch (match.Groups[1].Value)
        {
            case "int": case "integer": Set(column, Column.IntN, 4); break;
            case "smallint": Set(column, Column.IntN, 2); break;
            case "tinyint": Set(column, Column.IntN, 1); break;
            case "bigint": Set(column, Column.IntN, 8); break;
            case "bit": Set(column, Column.BitN, 1); break;
            case "real": Set(column, Column.FloatN, 4); break;
            case "float": case "double": Set(column, Column.FloatN, 8); break;
            // Date, datetime2 and smalldatetime are all reported as an 8-byte datetime here, while
            // SQL Server describes each with its own type and size.
            case "datetime": case "smalldatetime": case "datetime2": case "date": Set(column, Column.DateTimeN, 8); break;
            case "timestamp": case "rowversion":
                Set(column, Column.Binary, 8);
                column.RowVersion = true;
                break;
            case "binary": case "varbinary": case "blob":
                Set(column, Column.VarBinary, length > 0 && length <= 8000 ? length : Column.Max);
                break;
            default:
                // Every declared type not listed above, such as decimal, money, char or
                // uniqueidentifier, is reported as nvarchar, unlike SQL Server, which reports each
                // column with its declared type.
                Set(column, Column.NVarChar, length > 0 && length <= 4000 ? length * 2 : Column.Max);
                break;
        }
        return column;
    }

    static void Set(Column column, byte type, int length)
    {
        column.Type = type;
        column.Length = length;
    }

    /// <summary>The type of a computed column, from the values it holds.</summary>
    static void Infer(Column column, List<object> values)
    {
        if (values.Count > 0 && values.All(v => v is long))
            Set(column, Column.IntN, values.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? 4 : 8);
        else if (values.Count > 0 && values.All(v => v is long || v is double))
            Set(column, Column.FloatN, 8);
        else if (values.Count > 0 && values.All(v => v is byte[]))
            Set(column, Column.VarBinary, Column.Max);
        else if (values.Count > 0 && values.All(v => v is string s && SqlText.IsStoredDateTime(s)))
            Set(column, Column.DateTimeN, 8);
        else
            Set(column, Column.NVarChar, Column.Max);
    }

    /// <summary>TOP(n), WITH TIES keeping the rows whose ORDER BY columns equal those of row n.</summary>
    static List<object[]> Top(List<object[]> rows, List<Column> columns, string sql, int top, bool withTies)
    {
        int count = Math.Min(top, rows.Count);
        var orderBy = Regex.Match(sql, @"ORDER\s+BY\s+(.+?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (withTies && count > 0 && orderBy.Success)
        {
            // WITH TIES compares only the ORDER BY columns named in the select list and drops the
            // others; when none remain, every later row counts as a tie. SQL Server instead
            // compares all ORDER BY values.
            var ordinals = orderBy.Groups[1].Value.Split(',')
                .Select(part => Regex.Replace(part.Trim(), @"\s+(ASC|DESC)$", "", RegexOptions.IgnoreCase).Trim('[', ']'))
                .Select(name => columns.FindIndex(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                .Where(i => i >= 0).ToList();
            object[] last = rows[count - 1];
            while (count < rows.Count && ordinals.All(i => Equals(rows[count][i], last[i])))
                count++;
        }
        return rows.Take(count).ToList();
    }
}

/// <summary>Splitting and translating T-SQL text.</summary>
public static class SqlText
{
    const RegexOptions Options = RegexOptions.IgnoreCase;
    static readonly Regex SetStatement = new(@"^SET\s+(\w+)\s+(ON|OFF)$", Options);
    static readonly Regex SessionOption = new(@"\GSET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\b", Options);
    static readonly Regex ThreePartName = new(@"(?:\[[^\]]+\]|\b\w+)\s*\.\s*(?:\[dbo\]|dbo)\s*\.\s*", Options);
    static readonly Regex TwoPartName = new(@"(?:\[dbo\]|\bdbo)\s*\.\s*", Options);
    static readonly Regex CastToDateTime = new(@"CAST\s*\(\s*('(?:[^']|'')*'|@\w+)\s+AS\s+(?:small)?datetime2?\s*\)", Options);
    static readonly Regex Top = new(@"^(\s*SELECT\s+)TOP\s*\(?\s*(\d+)\s*\)?(\s+WITH\s+TIES)?", Options);
    static readonly Regex Identity = new(@"\bint\s+IDENTITY\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?", Options);
    static readonly Regex MaxLength = new(@"\(\s*max\s*\)", Options);
    static readonly Regex BinaryLiteral = new(@"\b0x([0-9A-F]+)\b", Options);
    static readonly Regex RowVersion = new(@"\b(timestamp|rowversion)\b(?:\s+NOT\s+NULL)?", Options);
    static readonly Regex StoredDateTime = new(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d(\.\d+)?$");

    public static bool IsStoredDateTime(string value) => StoredDateTime.IsMatch(value);

    public static (string Name, bool On)? SetOption(string statement)
    {
        var match = SetStatement.Match(statement);
        return match.Success ? (match.Groups[1].Value.ToUpperInvariant(), match.Groups[2].Value.Equals("ON", StringComparison.OrdinalIgnoreCase)) : null;
    }

    /// <summary>The statements of a batch: split at semicolons and before the SET options SqlClient appends.</summary>
    public static List<string> Split(string text)
    {
        var statements = new List<string>();
        var current = new StringBuilder();
        char quote = '\0';
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quote != '\0')
            {
                if (c == quote)
                    quote = '\0';
                current.Append(c);
                continue;
            }
            if (c == '\'' || c == '"')
                quote = c;
            else if (c == '[')
                quote = ']';
            else if (c == '-' && i + 1 < text.Length && text[i + 1] == '-')
            {
                while (i < text.Length && text[i] != '\n')
                    i++;
                continue;
            }
            else if (c == ';' || (char.IsWhiteSpace(c) && SessionOption.IsMatch(text, i + 1)))
            {
                statements.Add(current.ToString());
                current.Clear();
                continue;
            }
            current.Append(c);
        }
        statements.Add(current.ToString());
        return statements.Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
    }

    public static string Translate(string statement, out int top, out bool withTies)
    {
        string sql = ThreePartName.Replace(statement, "");
        sql = TwoPartName.Replace(sql, "");
        // The CAST is removed, so the value is kept and compared as written. It is not rounded to
        // the minute as SQL Server does for smalldatetime, and a date that is not valid is not
        // rejected.
        sql = CastToDateTime.Replace(sql, "$1");
        sql = MaxLength.Replace(sql, "(2147483647)");
        sql = BinaryLiteral.Replace(sql, "X'$1'");
        if (Regex.IsMatch(sql, @"^\s*CREATE\s+TABLE", Options))
        {
            // The seed and increment of IDENTITY are dropped, and SQLite assigns values only when
            // this INTEGER column is also the primary key.
            sql = Identity.Replace(sql, "INTEGER");
            sql = RowVersion.Replace(sql, "$1 NOT NULL DEFAULT (zeroblob(8))");
        }
        var match = Top.Match(sql);
        top = match.Success ? int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) : -1;
        withTies = match.Success && match.Groups[3].Success;
        return match.Success ? match.Groups[1].Value + sql.Substring(match.Length) : sql;
    }
}
