/*
 * Drives the site over HTTP the way a browser would. One HttpClient with a cookie container keeps
 * the session between requests. Every Get or Post goes through Send, which records the final URL
 * and HTML after redirects. Posts and callbacks rebuild the form body from that HTML through
 * FormValues, with overrides replacing or removing fields. SignIn writes a fresh user and its page
 * rows straight into the database through Db, then signs in through the login form.
 */
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;

// A browser's part: GET, form posts that send back the page's fields, and ASP.NET client callbacks.
public class Browser
{
    /// <summary>
    /// Paths are appended to this, which is why Url is stored without a leading slash.
    /// </summary>
    public const string Site = "http://127.0.0.1:8080/";
    /// <summary>
    /// Following redirects lets Url end on the page actually served, such as the sign-in page after
    /// a failed access check.
    /// </summary>
    readonly HttpClient http = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });
    public string Html { get; private set; } = "";
    public string Url { get; private set; } = "";
    public HttpResponseMessage Response { get; private set; }
    /// <summary>
    /// Set only by SignIn; otherwise it stays 0.
    /// </summary>
    public int UserId { get; private set; }

    public string Get(string url) => Send(url, null);

    // The same page in a new session, as when the session has ended.
    public Browser WithoutSession() => new Browser { Html = Html, Url = Url };

    /// <summary>
    /// Posts back to the page last loaded.
    /// </summary>
    public string Post(Dictionary<string, string> fields) => Send(Url, Fields(fields));

    public string Click(string button, Dictionary<string, string> fields = null)
    {
        // A submit button posts only its own name, so just the clicked one is added, with any
        // non-empty value.
        var all = new Dictionary<string, string>(fields ?? new()) { [button] = "x" };
        return Post(all);
    }

    // A client callback: the form's current values with __CALLBACKID and __CALLBACKPARAM; the page stays.
    public string Callback(string target, string argument, Dictionary<string, string> fields = null)
    {
        // Bypasses Send, so Html and Url keep the page the callback came from.
        var all = Fields(fields);
        all["__CALLBACKID"] = target;
        all["__CALLBACKPARAM"] = argument;
        var response = http.PostAsync(Site + Url, new FormUrlEncodedContent(all)).Result;
        return response.Content.ReadAsStringAsync().Result;
    }

    string Send(string url, Dictionary<string, string> form)
    {
        Response = form == null ? http.GetAsync(Site + url).Result : http.PostAsync(Site + url, new FormUrlEncodedContent(form)).Result;
        var body = Response.Content.ReadAsStringAsync().Result;
        // A download is returned but does not replace Html or Url, so the next post still uses the
        // page's form.
        if (Response.Content.Headers.ContentDisposition != null) return body;
        // The request message's URI is the one after redirects.
        Url = Response.RequestMessage.RequestUri.PathAndQuery.TrimStart('/');
        Html = body;
        return body;
    }

    // The values the form would post now: hidden and text inputs, ticked boxes, selected options.
    Dictionary<string, string> Fields(Dictionary<string, string> overrides)
    {
        var fields = FormValues(Html);
        // A null override removes the field instead of posting it empty.
        foreach (var pair in overrides ?? new()) if (pair.Value == null) fields.Remove(pair.Key); else fields[pair.Key] = pair.Value;
        return fields;
    }

    public static Dictionary<string, string> FormValues(string html)
    {
        var fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(html, "<input[^>]*>"))
        {
            string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type") ?? "text";
            // Buttons are skipped here because Click adds the pressed one itself.
            if (name == null || type == "submit" || type == "button" || type == "image") continue;
            // An unticked box or radio is not posted, as in a browser.
            if ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked")) continue;
            // A ticked checkbox without a value posts "on".
            fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        foreach (Match select in Regex.Matches(html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var option = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*>");
            // With no selected option, the first option's value is posted.
            if (!option.Success) option = Regex.Match(select.Groups[2].Value, "<option[^>]*>");
            if (option.Success) fields[select.Groups[1].Value] = WebUtility.HtmlDecode(Attribute(option.Value, "value"));
        }
        return fields;
    }

    // A grid's data rows (the first grid, or the one whose id is given) as "|cell|cell|".
    public static List<string> Rows(string html, string grid = null)
    {
        // The match stops at the first closing table tag after the id.
        if (grid != null) html = Regex.Match(html, "id=\"" + grid + "\".*?</table>", RegexOptions.Singleline).Value;
        // Only cells written as a bare <td> count; cells "25.00" and "Unit" become "|25.00|Unit|".
        return Regex.Matches(html, "<tr class=\"dxgvDataRow\"[^>]*>(.*?)</tr>", RegexOptions.Singleline)
            .Select(row => "|" + string.Concat(Regex.Matches(row.Groups[1].Value, "<td>(.*?)</td>").Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")) + "|"))).ToList();
    }

    static string Attribute(string tag, string name)
    {
        // Only double-quoted attributes preceded by whitespace are found.
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    // Signs in as a new user who may open the pages given, with the session values given.
    public static Browser SignIn(params string[] pages) => SignIn(new Dictionary<string, object>(), pages);

    public static Browser SignIn(Dictionary<string, object> session, params string[] pages)
    {
        // A fresh login per call keeps tests apart when they run together.
        string login = "u" + Guid.NewGuid().ToString("N")[..10];
        var row = new Dictionary<string, object>
        {
            ["user_loginid"] = login, ["user_password"] = "pw", ["user_segid"] = 1, ["user_lastsegment"] = "NSE-CM",
            ["user_exchangesegmentid"] = 1, ["user_lastcompany"] = "COR0000001", ["user_lastfinyear"] = "2026-2027", ["user_lastsettno"] = "2026001N",
        };
        // Session entries override the default user columns.
        foreach (var pair in session) row[pair.Key] = pair.Value;
        int id = Convert.ToInt32(Db.Insert("tbl_master_user", row, "user_id"));
        // One access row per page name given.
        foreach (var page in pages) Db.Insert("tbl_user_pages", new() { ["user_id"] = id, ["page_file"] = page });
        var browser = new Browser { UserId = id };
        // Loading the page first supplies the hidden fields the login post must send back.
        browser.Get("Login.aspx");
        browser.Click("btnLogin", new() { ["txtUserId"] = login, ["txtPassword"] = "pw" });
        return browser;
    }
}

// The test's own rows, written straight to the PostgreSQL database behind the SQL Server stand-in.
public static class Db
{
    const string Connection = "Host=127.0.0.1;Username=backoffice;Password=backoffice;Database=backoffice";

    public static object Insert(string table, Dictionary<string, object> row, string returning = null)
    {
        // Parameter names are the column names, so every key must be a valid column.
        string sql = "insert into " + table + "(" + string.Join(",", row.Keys) + ") values(" + string.Join(",", row.Keys.Select(k => "@" + k)) + ")"
            + (returning == null ? "" : " returning " + returning);
        using var con = new NpgsqlConnection(Connection);
        con.Open();
        using var cmd = new NpgsqlCommand(sql, con);
        // A null value is sent as a database null.
        foreach (var pair in row) cmd.Parameters.AddWithValue(pair.Key, pair.Value ?? DBNull.Value);
        // Returns the returning column, or null when none was asked for.
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Also used for statements that return nothing, such as deletes.
    /// </summary>
    public static object Scalar(string sql)
    {
        using var con = new NpgsqlConnection(Connection);
        con.Open();
        using var cmd = new NpgsqlCommand(sql, con);
        return cmd.ExecuteScalar();
    }

    public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];
}
