/*
 * Tests the stamp register for a signed-in user whose last company is this instance's company, on
 * a date chosen at random so separate runs are unlikely to meet the same day's rows. Summary rows
 * feed the register grid, and trans_stamp rows feed each client's detail. Grid replays the
 * callback the page's script sends, with the date, the type (Exch, Prov or Comp) and Chkdiff.
 * Tests read rows through Browser.Rows and totals from the footer text.
 */
using System.Text.RegularExpressions;
using Xunit;

// The stamp register (management/frm_stampregister_iframeFo.aspx).
public class StampRegisterTests
{
    const string Page = "frm_stampregister_iframeFo.aspx";
    readonly string company = Db.Unique("C");
    /// <summary>
    /// Adds 0 to 2999 days, so each instance picks a day within that range.
    /// </summary>
    readonly DateTime date = new DateTime(2031, 1, 1).AddDays(Random.Shared.Next(3000));
    readonly Browser browser;

    public StampRegisterTests()
    {
        // The session's last company decides whose stamps the page shows, as the other-company
        // test checks.
        browser = Browser.SignIn(new Dictionary<string, object> { ["user_lastcompany"] = company }, Page);
        browser.Get("management/" + Page);
    }

    string Client(string first)
    {
        string id = Db.Unique("K");
        Db.Insert("tbl_master_contact", new() { ["cnt_internalid"] = id, ["cnt_firstname"] = first, ["cnt_middlename"] = "", ["cnt_lastname"] = "Shah", ["cnt_ucc"] = "U" + id });
        return id;
    }

    /// <summary>
    /// The round-off is stored as net minus total; for example, total 10.4 and net 10 give -0.4.
    /// </summary>
    int Summary(string client, string type, decimal total, decimal net, string companyId = null, int segment = 1, DateTime? day = null) =>
        (int)Db.Insert("trans_stampsummary", new()
        {
            ["stampsummary_customerid"] = client, ["stampsummary_customerucc"] = "U" + client, ["stampsummary_cntrno"] = "N1",
            ["stampsummary_stampdate"] = day ?? date, ["stampsummary_totalstamp"] = total, ["stampsummary_roundoffamount"] = net - total,
            ["stampsummary_netstamp"] = net, ["stampsummary_segmentid"] = segment, ["stampsummary_companyid"] = companyId ?? company, ["stampsummary_type"] = type,
        }, "stampsummary_id");

    // The grid as the page's script asks for it after a change of date, type or Chkdiff.
    string Grid(string grid, string type, string argument = "", bool diff = false, DateTime? day = null, Dictionary<string, string> more = null)
    {
        // Entries from more are copied first and the date, type and checkbox keys are set after
        // them, so those three always come from the arguments.
        var fields = new Dictionary<string, string>(more ?? new())
        {
            ["cmbDate"] = (day ?? date).ToString("dd-MM-yyyy"), ["cmbtype"] = type, ["Chkdiff"] = diff ? "on" : null,
        };
        return browser.Callback(grid, argument, fields);
    }

    [Fact]
    public void ExchangeRegisterOfADateWithNetTotal()
    {
        Summary(Client("Anil"), "Exch", 10.4m, 10m);
        Summary(Client("Bina"), "Exch", 5.6m, 6m);
        string html = Grid("StampRegisterGrid", "Exch");
        var rows = Browser.Rows(html);
        Assert.Equal(2, rows.Count);
        // Each name cell joins first, empty middle and last names, which leaves two spaces before
        // the last name.
        Assert.Contains("Anil  Shah", rows[0]);
        Assert.Contains("Bina  Shah", rows[1]);
        // The footer shows 16.00, the sum of the net stamps 10 and 6.
        Assert.Contains("Total   16.00", html);
    }

    [Fact]
    public void ProvisionalRegister()
    {
        Summary(Client("Chetan"), "Prov", 7m, 7m);
        string html = Grid("StampRegisterGrid", "Prov");
        Assert.Single(Browser.Rows(html));
        Assert.Contains("Chetan", html);
        Assert.Contains("Total   7.00", html);
    }

    [Fact]
    public void ClientDetailUnderItsRow()
    {
        string client = Client("Dev");
        Summary(client, "Exch", 3m, 3m);
        // Adds one detail row of each type; only the Exch one may appear under the Exch register
        // row.
        foreach (var (symbol, type) in new[] { ("INFY", "Exch"), ("TCS", "Prov") })
            Db.Insert("trans_stamp", new()
            {
                ["stamp_customerid"] = client, ["stamp_securitysymbol"] = symbol, ["stamp_securityseries"] = "EQ", ["stamp_expirydate"] = date,
                ["stamp_deliverybuyvalue"] = 12000m, ["stamp_deliverybuystamp"] = 3m, ["stamp_totalstamp"] = 3m, ["stamp_stampdate"] = date,
                ["stamp_companyid"] = company, ["stamp_segmentid"] = 1, ["stamp_type"] = type,
            });
        // DXEXPAND:0 opens the detail of the first grid row.
        string html = Grid("StampRegisterGrid", "Exch", "DXEXPAND:0");
        Assert.Contains("dxgvDetailRow", html);
        // The detail line joins symbol, series and expiry as day, short month and two-digit year,
        // and the buy value shows with thousands separators.
        Assert.Contains("INFY EQ  " + date.ToString("dd MMM yy"), html);
        Assert.Contains("12,000.00", html);
        Assert.DoesNotContain("TCS", html);
    }

    [Fact]
    public void ComparisonOfAllClientsAndOfDifferencesOnly()
    {
        // One client has equal exchange and provisional stamps; the other differs by 9 - 5 = 4.
        string same = Client("Esha"), differs = Client("Farid");
        Summary(same, "Exch", 4m, 4m);
        Summary(same, "Prov", 4m, 4m);
        Summary(differs, "Exch", 9m, 9m);
        Summary(differs, "Prov", 5m, 5m);
        string all = Grid("StampRegister", "Comp");
        Assert.Equal(2, Browser.Rows(all).Count);
        // With Chkdiff ticked, only the differing client remains, and its row shows the difference
        // of 4.
        string diff = Grid("StampRegister", "Comp", diff: true);
        var row = Assert.Single(Browser.Rows(diff));
        Assert.Contains("Farid", row);
        Assert.Contains("|4.0000|", row);
    }

    [Fact]
    public void FilterRowAfterSAndNoFilterAfterAll()
    {
        Summary(Client("Gita"), "Exch", 1m, 1m);
        Summary(Client("Hari"), "Exch", 2m, 2m);
        // The argument s brings out the filter row with a name editor.
        string html = Grid("StampRegisterGrid", "Exch", "s");
        Assert.Contains("StampRegisterGrid$FR$name", html);
        // Posts the grid state F with a name filter, as the page would after text is typed into
        // the filter row.
        var state = new Dictionary<string, string> { ["StampRegisterGrid$ST"] = "F", ["StampRegisterGrid$FR$name"] = "Hari" };
        string filtered = Grid("StampRegisterGrid", "Exch", "DXFILTER", more: state);
        Assert.Contains("Hari", Assert.Single(Browser.Rows(filtered)));
        Assert.Contains("Total   2.00", filtered);
        // Under the same posted state, the All argument shows both rows again.
        Assert.Equal(2, Browser.Rows(Grid("StampRegisterGrid", "Exch", "All", more: state)).Count);
    }

    [Fact]
    public void AfterTheSessionEndsTheRegisterSendsToSignIn()
    {
        Summary(Client("Lata"), "Exch", 1m, 1m);
        // A callback without a session gets the sign-in page instead of the grid.
        string html = browser.WithoutSession().Callback("StampRegisterGrid", "", new() { ["cmbDate"] = date.ToString("dd-MM-yyyy"), ["cmbtype"] = "Exch" });
        Assert.Contains("btnLogin", html);
        Assert.DoesNotContain("Lata", html);
    }

    [Fact]
    public void ADateWithNoStampsGivesAnEmptyGrid()
    {
        Summary(Client("Indu"), "Exch", 1m, 1m);
        // The day before the seeded date has no stamps, so the grid has no rows.
        Assert.Empty(Browser.Rows(Grid("StampRegisterGrid", "Exch", day: date.AddDays(-1))));
    }

    [Fact]
    public void RegisterKeepsToItsTypeCompanySegmentAndNonZeroStamps()
    {
        // Of these five summaries, only the first matches the type, the company, segment 1 and a
        // non-zero stamp.
        Summary(Client("Kept"), "Exch", 2m, 2m);
        Summary(Client("Provisional"), "Prov", 2m, 2m);
        Summary(Client("Zero"), "Exch", 0m, 0m);
        Summary(Client("OtherCompany"), "Exch", 2m, 2m, companyId: Db.Unique("C"));
        Summary(Client("OtherSegment"), "Exch", 2m, 2m, segment: 2);
        Assert.Contains("Kept", Assert.Single(Browser.Rows(Grid("StampRegisterGrid", "Exch"))));
    }
}
