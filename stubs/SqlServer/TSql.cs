// Stand-in for Microsoft SQL Server: bridges the T-SQL the project's statements use and PostgreSQL
// lacks. compat.sql defines isnull, getdate, tsql_convert and + on strings; this rewrites the rest:
// [name] quoting, TOP n, CONVERT(type, value[, style]) and @parameters bound as literals.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

static class TSql
{
    public static string Literal(object value) => value switch
    {
        null => "null",
        DateTime d => "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff") + "'",
        bool b => b ? "'1'" : "'0'",
        IFormattable f => "'" + f.ToString(null, CultureInfo.InvariantCulture) + "'",
        _ => "'" + value.ToString().Replace("'", "''") + "'",
    };

    // Applies f to each stretch of the text outside string literals.
    static string OutsideStrings(string sql, Func<string, string> f)
    {
        if (sql.Length == 0) return f(sql);
        var code = Code(sql);
        var result = new StringBuilder();
        int start = 0;
        for (int i = 1; i <= sql.Length; i++)
            if (i == sql.Length || code[i] != code[start])
            {
                result.Append(code[start] ? f(sql[start..i]) : sql[start..i]);
                start = i;
            }
        return result.ToString();
    }

    public static string Bind(string sql, IDictionary<string, object> values) =>
        OutsideStrings(sql, part => Regex.Replace(part, @"@(\w+)", m => values.TryGetValue(m.Groups[1].Value, out var v) ? Literal(v) : m.Value));

    public static string Rewrite(string sql)
    {
        sql = OutsideStrings(sql, part => Regex.Replace(part, @"\[(\w+)\]", "$1"));
        sql = Top(sql);
        return Convert(sql);
    }

    // Positions of the text outside string literals, so that parentheses in strings are not counted.
    static bool[] Code(string sql)
    {
        var code = new bool[sql.Length];
        bool inString = false;
        for (int i = 0; i < sql.Length; i++)
        {
            if (sql[i] == '\'') inString = !inString;
            code[i] = !inString && sql[i] != '\'';
        }
        return code;
    }

    // SELECT [DISTINCT] TOP n ... becomes SELECT [DISTINCT] ... LIMIT n at the end of its own query.
    static string Top(string sql)
    {
        var top = new Regex(@"\bselect\s+(distinct\s+)?top\s*\(?\s*(\d+)\s*\)?\s", RegexOptions.IgnoreCase);
        for (Match m = top.Match(sql); m.Success; m = top.Match(sql))
        {
            var code = Code(sql);
            if (!code[m.Index]) break;
            int depth = 0, end = m.Index + m.Length;
            for (; end < sql.Length; end++)
            {
                if (!code[end]) continue;
                if (sql[end] == '(') depth++;
                else if (sql[end] == ')' && --depth < 0) break;
                else if (sql[end] == ';' && depth == 0) break;
            }
            sql = sql[..m.Index] + "select " + m.Groups[1].Value + sql[(m.Index + m.Length)..end] + " limit " + m.Groups[2].Value + sql[end..];
        }
        return sql;
    }

    // CONVERT(type, value, style) becomes tsql_convert('type', value, style); CONVERT(type, value) a cast.
    static string Convert(string sql)
    {
        var convert = new Regex(@"\bconvert\s*\(", RegexOptions.IgnoreCase);
        while (true)
        {
            var code = Code(sql);
            var m = convert.Matches(sql).LastOrDefault(x => code[x.Index]);
            if (m == null) return sql;
            var args = new List<string>();
            int depth = 0, start = m.Index + m.Length, i = start;
            for (; i < sql.Length; i++)
            {
                if (!code[i]) continue;
                if (sql[i] == '(') depth++;
                else if (sql[i] == ')' && depth-- == 0) break;
                else if (sql[i] == ',' && depth == 0) { args.Add(sql[start..i].Trim()); start = i + 1; }
            }
            args.Add(sql[start..i].Trim());
            string replacement = args.Count > 2
                ? "tsql_convert('" + args[0] + "', " + args[1] + ", " + args[2] + ")"
                : "cast(" + args[1] + " as " + args[0] + ")";
            sql = sql[..m.Index] + replacement + sql[(i + 1)..];
        }
    }

    // PostgreSQL folds unquoted names to lower case: give a column back the spelling the statement uses.
    public static string Spelling(string name, string sql)
    {
        if (name == "?column?") return "";
        if (name != name.ToLowerInvariant()) return name;
        var m = Regex.Match(sql, @"\b" + Regex.Escape(name) + @"\b", RegexOptions.IgnoreCase);
        return m.Success ? m.Value : name;
    }
}
