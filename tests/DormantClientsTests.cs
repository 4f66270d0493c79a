/*
 * Tests the dormant-client panel. Each test seeds a company, the two contact statuses, and clients
 * whose single trade lies a chosen number of days before a fixed trade date. It then drives the
 * panel's Go callback and its export button. The callback answers with a cpWhichCall value
 * (ExportExcel, UpdtSuccess or NoData), which the tests match in the raw response. The constructor
 * signs in and opens the page, so every test starts on a loaded panel with its own company id from
 * Db.Unique.
 */
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xunit;

// Dormant clients' status (Management/ModifyClientStatus.aspx).
public class DormantClientsTests
{
    readonly string company = Db.Unique("C");
    readonly Browser browser = Browser.SignIn();
    static readonly DateTime TradeDate = new(2026, 6, 30);

    public DormantClientsTests()
    {
        Db.Insert("tbl_master_company", new() { ["cmp_internalid"] = company, ["cmp_name"] = "AAA " + company });
        // Status ids 1 and 2 are inserted only when absent, so repeated runs do not duplicate
        // them; Client gives new contacts status 1, and the form asks for 2.
        foreach (var (id, name) in new[] { (1, "Active"), (2, "Dormant") })
            if (Db.Scalar("select 1 from tbl_master_contactstatus where cntstu_id=" + id) == null)
                Db.Insert("tbl_master_contactstatus", new() { ["cntstu_id"] = id, ["cntstu_status"] = name });
        browser.Get("Management/ModifyClientStatus.aspx");
    }

    string Client(int daysSinceTrade, string companyId = null)
    {
        string id = Db.Unique("K");
        Db.Insert("tbl_master_contact", new() { ["cnt_internalid"] = id, ["cnt_firstname"] = "Client", ["cnt_lastname"] = id, ["cnt_companyid"] = companyId ?? company, ["cnt_status"] = 1 });
        // Each client gets one trade dated daysSinceTrade before TradeDate. With txtDormantDay at
        // 90, Client(91) counts as dormant and Client(89) does not.
        Db.Insert("trans_exchangetrades", new() { ["exchangetrades_customerid"] = id, ["exchangetrades_companyid"] = companyId ?? company, ["exchangetrades_tradedate"] = TradeDate.AddDays(-daysSinceTrade) });
        return id;
    }

    // The callback of the panel's Go button, as CmbExec asks: E export, S set status.
    Dictionary<string, string> Form(string exec) => new()
    {
        ["CmbCompany"] = company, ["CmbExec"] = exec, ["CmbClntStatus"] = "2", ["DtTradeDate"] = TradeDate.ToString("dd-MM-yyyy"), ["txtDormantDay"] = "90",
    };

    string Go(string exec) => browser.Callback("CbpButtons", exec + "~", Form(exec));

    static int Status(string client) => Convert.ToInt32(Db.Scalar("select cnt_status from tbl_master_contact where cnt_internalid='" + client + "'"));

    [Fact]
    public void ExportTheDormantClientsToExcel()
    {
        // Only the 200-day client of this company should be exported: the 10-day one traded
        // recently, and the 300-day one belongs to another company.
        string dormant = Client(200), active = Client(10), elsewhere = Client(300, Db.Unique("C"));
        Assert.Contains("\"cpWhichCall\":\"ExportExcel\"", Go("E"));
        browser.Click("btnExport", Form("E"));
        Assert.EndsWith(".xlsx", browser.Response.Content.Headers.ContentDisposition.FileName);
        using var xlsx = new ZipArchive(new MemoryStream(browser.Response.Content.ReadAsByteArrayAsync().Result));
        string sheet = new StreamReader(xlsx.GetEntry("xl/worksheets/sheet1.xml").Open()).ReadToEnd();
        // Rows are matched with or without the x: prefix. The expected rows are a title row, a
        // header row and one data row.
        var rows = Regex.Matches(sheet, "<(x:)?row[ >].*?</(x:)?row>").Select(m => m.Value).ToList();
        Assert.Equal(3, rows.Count);
        Assert.Contains("Clients Status till Date (30-06-2026)", rows[0]);
        Assert.Contains("ClientName", rows[1]);
        Assert.Contains(dormant, rows[2]);
        Assert.DoesNotContain(active, sheet);
        Assert.DoesNotContain(elsewhere, sheet);
    }

    [Fact]
    public void SetTheDormantClientsStatus()
    {
        string dormant = Client(91), active = Client(89);
        Assert.Contains("\"cpWhichCall\":\"UpdtSuccess\"", Go("S"));
        Assert.Equal(2, Status(dormant));
        Assert.Equal(1, Status(active));
        // Setting the status also writes a log row naming the signed-in user.
        Assert.Equal(browser.UserId, Db.Scalar("select statuslog_userid from trans_contactstatuslog where statuslog_customerid='" + dormant + "'"));
    }

    [Fact]
    public void WithoutASignedInUserNoStatusIsSet()
    {
        string dormant = Client(200);
        // Without a session, the set-status callback must leave the client at status 1.
        browser.WithoutSession().Callback("CbpButtons", "S~", Form("S"));
        Assert.Equal(1, Status(dormant));
    }

    [Fact]
    public void ACompanyWithNoDormantClientsAnswersNoData()
    {
        // One client here is recent and the other belongs to another company, so this company has
        // no dormant client to export.
        Client(5);
        Client(400, Db.Unique("C"));
        Assert.Contains("\"cpWhichCall\":\"NoData\"", Go("E"));
    }
}
