/*
 * xUnit builds a new instance for each test, so every test gets its own signed-in browser and a
 * random eight-digit DP id, inserted by the constructor. Helpers insert charges with two detail
 * lines and charge groups directly. Tests open the page through one of several id forms:
 * "ADD/group/depository/dp", "ADD/client/name/depository/dp", a saved id, or a saved id with
 * charge=1, CusID and SegID. They then click save and read the stored columns back through
 * Db.Scalar, or check labels and the detail grid's cells.
 */
using System.Text.RegularExpressions;
using Xunit;

// A depository participant's charges (management/DPChargeMain.aspx).
public class DPChargeTests
{
    /// <summary>
    /// The user is given no page rows.
    /// </summary>
    readonly Browser browser = Browser.SignIn();
    /// <summary>
    /// Next's upper bound is exclusive, so the id always has eight digits.
    /// </summary>
    readonly string dp = Random.Shared.Next(10000000, 99999999).ToString();

    public DPChargeTests()
    {
        Db.Insert("tbl_master_companydp", new() { ["dp_dpid"] = dp, ["dp_depository"] = "CDSL" });
    }

    string Open(string id) => browser.Get("management/DPChargeMain.aspx?id=" + id);

    /// <summary>
    /// Returns an empty string when the span is absent.
    /// </summary>
    static string Label(string html, string id) => Regex.Match(html, "<span id=\"" + id + "\">(.*?)</span>").Groups[1].Value;

    /// <summary>
    /// The log table uses the same key column as the main table.
    /// </summary>
    static object Column(long id, string column, string table = "config_dpchargemain") =>
        Db.Scalar("select " + column + " from " + table + " where dpchargemain_id=" + id);

    /// <summary>
    /// The highest id is the charge saved last for that group or client.
    /// </summary>
    static long Latest(string benAcGrp) => Convert.ToInt64(Db.Scalar("select max(dpchargemain_id) from config_dpchargemain where dpchargemain_benacgrpid='" + benAcGrp + "'"));

    long Charge(string benAcGrp, decimal opening = 100m)
    {
        long id = Convert.ToInt64(Db.Insert("config_dpchargemain", new()
        {
            ["dpchargemain_dpid"] = dp, ["dpchargemain_benacgrpid"] = benAcGrp, ["dpchargemain_datefrom"] = new DateTime(2026, 4, 1), ["dpchargemain_acop"] = opening,
            ["dpchargemain_amcfrequency"] = 5, ["dpchargemain_deposittype"] = 2, ["dpchargemain_createuser"] = 1,
        }, "dpchargemain_id"));
        // The first line has fixed amount 25, per code 1 and rate-per code 3. The second has rate
        // 0.04, per code 2 and rate-per code 4.
        foreach (var (fixedAmount, per, rate) in new[] { (25m, 1, 0m), (0m, 2, 0.04m) })
            Db.Insert("config_dpchargedetail", new()
            {
                ["dpchargedetail_mainid"] = id, ["dpchargedetail_chargetype"] = "DEB", ["dpchargedetail_fixedamount"] = fixedAmount, ["dpchargedetail_faper"] = per,
                ["dpchargedetail_rate"] = rate, ["dpchargedetail_rateper"] = per + 2,
            });
        return id;
    }

    string Group()
    {
        string code = Db.Unique("G");
        // Group codes come from Db.Unique, so each test gets its own group.
        Db.Insert("master_chargegroup", new() { ["chargegroup_code"] = code, ["chargegroup_name"] = "Retail", ["chargegroup_type"] = 3 });
        return code;
    }

    [Fact]
    public void AddAndSaveForAChargeGroup()
    {
        string group = Group();
        string html = Open("ADD/" + group + "/CDSL/" + dp);
        Assert.Equal("Retail[" + group + "]", Label(html, "lbl52"));
        Assert.Equal("CDSL[" + dp + "]", Label(html, "lbl54"));
        // Only two fields are overridden; every other column comes from the values the page's form
        // already holds.
        browser.Click("btnSave", new() { ["txtaccopeningcharge"] = "500", ["txtannualmintchrg"] = "300.50" });
        long id = Latest(group);
        Assert.Equal(dp, Column(id, "dpchargemain_dpid"));
        Assert.Equal(500m, Column(id, "dpchargemain_acop"));
        Assert.Equal(300.50m, Column(id, "dpchargemain_amc"));
        // A charge field left empty is expected to be stored as 0.
        Assert.Equal(0m, Column(id, "dpchargemain_docm"));
        Assert.Equal(5, Column(id, "dpchargemain_amcfrequency"));
        Assert.Equal(2, Column(id, "dpchargemain_inbkapplicablefrom"));
        // The page must show the new charge's id after saving.
        Assert.Contains("value=\"" + id + "\"", browser.Html);
    }

    [Fact]
    public void AddAndSaveForAClient()
    {
        // A client code starting with 0 selects the lookup by the DP id joined to the client code.
        string client = "0" + Random.Shared.Next(1000000, 9999999);
        string html = Open("ADD/" + client + "/Ramesh/CDSL/" + dp);
        // A name given in the id is shown without brackets.
        Assert.Equal("Ramesh", Label(html, "lbl52"));
        browser.Click("btnSave", new() { ["txtdoccharges"] = "75" });
        long id = Latest(client);
        Assert.Equal(dp, Column(id, "dpchargemain_dpid"));
        Assert.Equal(75m, Column(id, "dpchargemain_docm"));
    }

    [Fact]
    public void TwoUsersAddingAtOnceEachSaveTheirOwnClient()
    {
        string mine = "0" + Random.Shared.Next(1000000, 9999999), theirs = "0" + Random.Shared.Next(1000000, 9999999);
        Open("ADD/" + mine + "/Ramesh/CDSL/" + dp);
        // A second user's open ADD page must not change what the first user saves.
        Browser.SignIn().Get("management/DPChargeMain.aspx?id=ADD/" + theirs + "/Suresh/CDSL/" + dp);
        browser.Click("btnSave", new() { ["txtdoccharges"] = "75" });
        // count returns a bigint, hence the long.
        Assert.Equal(1L, Db.Scalar("select count(*) from config_dpchargemain where dpchargemain_benacgrpid='" + mine + "'"));
    }

    [Fact]
    public void AnAmountThatIsNoNumberIsReportedAndNothingSaved()
    {
        string group = Group(), client = "1" + Random.Shared.Next(1000000, 9999999);
        Open("ADD/" + group + "/CDSL/" + dp);
        // The letter O in "5OO" makes the amount invalid, so the save answers with an alert
        // script.
        Assert.Contains("<script>alert('", browser.Click("btnSave", new() { ["txtaccopeningcharge"] = "5OO" }));
        browser.Get("management/DPChargeMain.aspx?id=" + Charge(Group()) + "&charge=1&CusID=" + client + "&SegID=" + dp);
        Assert.Contains("<script>alert('", browser.Click("btnSave", new() { ["txtaccopeningcharge"] = "5OO" }));
        // The charge made for the link belongs to another group, so only rows from the failed
        // saves would be counted.
        Assert.Equal(0L, Db.Scalar("select count(*) from config_dpchargemain where dpchargemain_benacgrpid in ('" + group + "','" + client + "')"));
    }

    [Fact]
    public void OpenASavedChargeWithItsDetailLines()
    {
        string client = "0" + Random.Shared.Next(1000000, 9999999);
        // The client's key is the DP id followed by the client code.
        Db.Insert("master_cdslclients", new() { ["cdslclients_boid"] = dp + client, ["cdslclients_firstholdername"] = "Sunita" });
        long id = Charge(client);
        string html = Open(id.ToString());
        Assert.Equal("Sunita[" + client + "]", Label(html, "lbl52"));
        Assert.Equal("CDSL[" + dp + "]", Label(html, "lbl54"));
        // The opening charge of 100 is shown with two decimals.
        Assert.Contains("value=\"100.00\"", html);
        // The start date is shown in dd-MM-yyyy form.
        Assert.Contains("01-04-2026", html);
        // Ordinal sorting fixes the order: at the third character "2" sorts below "|", so the
        // fixed-amount line comes first.
        var rows = Browser.Rows(html, "DPChargeDetailGrid").Order(StringComparer.Ordinal).ToList();
        Assert.Equal(2, rows.Count);
        Assert.StartsWith("||25.00|Unit|||", rows[0]);
        // Rate-per code 4 reads as Certificate.
        Assert.StartsWith("||||0.040000|Certificate|", rows[1]);
    }

    [Fact]
    public void ChangeASavedChargeKeepingTheOldRowInTheLog()
    {
        string group = Group();
        long id = Charge(group, opening: 100m);
        Open(id.ToString());
        browser.Click("btnSave", new() { ["txtaccopeningcharge"] = "250" });
        Assert.Equal(250m, Column(id, "dpchargemain_acop"));
        // The values before the update are kept in the log with status "U".
        Assert.Equal(100m, Column(id, "dpchargemain_acop", "config_dpchargemain_log"));
        Assert.Equal("U", Column(id, "dpchargemain_status", "config_dpchargemain_log"));
        Assert.Equal(browser.UserId, Column(id, "dpchargemain_modifyuser"));
        // After saving, the page is loaded again for the same charge.
        Assert.StartsWith("management/DPChargeMain.aspx?id=" + id, browser.Url);
    }

    [Fact]
    public void SaveAChargeFromTheChargeLinkCopyingItsLines()
    {
        long id = Charge(Group());
        string client = "1" + Random.Shared.Next(1000000, 9999999);
        browser.Get("management/DPChargeMain.aspx?id=" + id + "&charge=1&CusID=" + client + "&SegID=" + dp);
        browser.Click("btnSave", new() { ["txtaccopeningcharge"] = "40" });
        long copy = Latest(client);
        // Saving from the charge link inserts a new charge rather than changing the one it was
        // opened from.
        Assert.NotEqual(id, copy);
        Assert.Equal(40m, Column(copy, "dpchargemain_acop"));
        // Both detail lines of the source charge are copied to the new charge.
        Assert.Equal(2L, Db.Scalar("select count(*) from config_dpchargedetail where dpchargedetail_mainid=" + copy));
    }

    [Fact]
    public void DetailGridReloadedByADetailId()
    {
        long shown = Charge(Group()), other = Charge(Group());
        Db.Insert("config_dpchargedetail", new() { ["dpchargedetail_mainid"] = other, ["dpchargedetail_chargetype"] = "DEB", ["dpchargedetail_maxamount"] = 9m, ["dpchargedetail_maxamountper"] = 7 });
        Open(shown.ToString());
        string detail = Db.Scalar("select max(dpchargedetail_id) from config_dpchargedetail where dpchargedetail_mainid=" + other).ToString();
        var rows = Browser.Rows(browser.Callback("DPChargeDetailGrid", detail), "DPChargeDetailGrid");
        // The reloaded grid shows the three lines of the charge that owns the detail id, not the
        // two of the charge on the page.
        Assert.Equal(3, rows.Count);
        // Max-amount per code 7 reads as "100 Units".
        Assert.Contains(rows, r => r.EndsWith("|9.00|100 Units|"));
    }

    [Fact]
    public void DetailWordsForEachPerCode()
    {
        long id = Charge(Group());
        // Db.Scalar runs the delete, clearing the two default lines.
        Db.Scalar("delete from config_dpchargedetail where dpchargedetail_mainid=" + id);
        foreach (var per in new[] { 1, 2, 3, 4, 5, 6, 7 })
            Db.Insert("config_dpchargedetail", new() { ["dpchargedetail_mainid"] = id, ["dpchargedetail_fixedamount"] = (decimal)per, ["dpchargedetail_faper"] = per, ["dpchargedetail_minamountper"] = per });
        // Splitting "|a|b|..." leaves an empty first element, so c[2] is the fixed amount ("1.00"
        // to "7.00") and c[3] is its per word.
        var words = Browser.Rows(Open(id.ToString()), "DPChargeDetailGrid").Select(r => r.Split('|')).OrderBy(c => c[2], StringComparer.Ordinal).Select(c => c[3]);
        Assert.Equal(new[] { "Unit", "ISIN", "Instruction", "Certificate", "Day", "Month", "100 Units" }, words);
        // Each line has a min-amount per code, yet the min-amount per cell must stay empty on
        // every row.
        Assert.All(Browser.Rows(browser.Html, "DPChargeDetailGrid"), r => Assert.Equal("", r.Split('|')[7]));
    }

    [Fact]
    public void LabelChosenByTheGroupIdsFirstDigit()
    {
        string nsdl = "1" + Random.Shared.Next(1000000, 9999999);
        // A group id starting with 1 selects the lookup by beneficiary account number.
        Db.Insert("master_nsdlclients", new() { ["nsdlclients_benaccountid"] = long.Parse(nsdl), ["nsdlclients_benfirstholdername"] = "Kavita" });
        Assert.Equal("Kavita[" + nsdl + "]", Label(Open(Charge(nsdl).ToString()), "lbl52"));
        string group = Group();
        // A charge-group code shows as the group's name with the code in brackets.
        Assert.Equal("Retail[" + group + "]", Label(Open(Charge(group).ToString()), "lbl52"));
    }
}
