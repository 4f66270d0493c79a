using System.Data.SqlClient;
using Xunit;

// The SQL Server stand-in, the database and the sign-in that starts the site.
public class DatabaseTests
{
    const string SqlServer = "Data Source=127.0.0.1,1433;Initial Catalog=backoffice;User ID=sa;Password=backoffice";

    [Fact]
    public void SignInFillsTheSessionAndAWrongPasswordDoesNot()
    {
        var browser = Browser.SignIn();
        Assert.Contains("Signed in.", browser.Html);
        Assert.Contains("management/frm_stampregister_iframeFo.aspx", browser.Html);

        var stranger = new Browser();
        stranger.Get("Login.aspx");
        stranger.Click("btnLogin", new() { ["txtUserId"] = "nobody", ["txtPassword"] = "wrong" });
        Assert.Contains("Wrong user id or password.", stranger.Html);
        Assert.DoesNotContain("frm_stampregister_iframeFo.aspx", stranger.Html);
    }

    [Fact]
    public void APageIsRefusedWithoutItsRight()
    {
        var browser = Browser.SignIn("frmPhone.aspx");
        browser.Get("management/frm_stampregister_iframeFo.aspx");
        Assert.StartsWith("Login.aspx", browser.Url);
    }

    [Fact]
    public void DBEngineWritesChangesAndReadsThroughTheStandIn()
    {
        var engine = new DBEngine(SqlServer);
        string login = Db.Unique("e");
        engine.InsurtFieldValue("tbl_master_user", "user_loginid,user_password,user_name", "'" + login + "','a','First'");
        engine.SetFieldValue("tbl_master_user", "user_name='Second'", "user_loginid='" + login + "'");
        var values = engine.GetFieldValue("tbl_master_user", "user_name,user_password", "user_loginid='" + login + "'", 2);
        Assert.Equal("Second", values[0, 0]);
        Assert.Equal("a", values[0, 1]);
        var table = engine.GetDataTable("tbl_master_user", "user_loginid,user_name", "user_loginid='" + login + "'", "user_name");
        Assert.Equal("Second", table.Rows[0]["user_name"]);
        Assert.Equal("n", engine.GetFieldValue("tbl_master_user", "user_name", "user_loginid='none'", 1)[0, 0]);
    }

    static object Scalar(string sql, params (string, object)[] parameters)
    {
        using var con = new SqlConnection(SqlServer);
        con.Open();
        using var cmd = new SqlCommand(sql, con);
        foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, value);
        return cmd.ExecuteScalar();
    }

    [Fact]
    public void BridgedTSqlGivesWhatSqlServerGives()
    {
        Assert.Equal("x", Scalar("select [user_loginid] from (select 'x' as user_loginid) as t"));
        Assert.Equal("1", Scalar("select top 1 n from (select 1 as n union select 2) as t order by n"));
        Assert.Equal("2", Scalar("select n from (select 2 as n) as t where n in (select top 1 m from (select 2 as m union select 3) as u order by m)"));
        Assert.Equal("1,234,567.50", Scalar("select convert(varchar, cast(1234567.5 as money), 1)"));
        Assert.Equal("05 Mar 26", Scalar("select convert(varchar(9), cast('2026-03-05' as date), 6)"));
        Assert.Equal("Mar  5 2026  2:07PM", Scalar("select convert(varchar(20), cast('2026-03-05 14:07:09' as timestamp), 100)"));
        Assert.Equal("05 Mar 2026 14:07:09:000", Scalar("select convert(varchar(30), cast('2026-03-05 14:07:09' as timestamp), 113)"));
        Assert.Equal("a-b", Scalar("select isnull(null, 'a') + '-' + isnull('b', 'c')"));
        Assert.Equal("12", Scalar("select cast(@n as int) + 5", ("@n", 7)));
        var now = DateTime.Parse((string)Scalar("select getdate()"));
        Assert.True(Math.Abs((now - DateTime.Now).TotalMinutes) < 5);
    }

    [Fact]
    public void AFailingStatementReachesTheCallerAsSqlException()
    {
        var e = Assert.Throws<SqlException>(() => Scalar("select * from no_such_table"));
        Assert.Contains("no_such_table", e.Message);
        Assert.Equal(1, Scalar("select 1") is string s ? int.Parse(s) : 0);
    }
}
