/*
 * Tests the product details page for a product inserted per test instance. The Flag query value
 * picks the tab: Exc for listings, CA for corporate actions, SR for daily statistics, IC for
 * issued capital and IxM for index members. Grid edits go through Save, which opens the grid's
 * edit row by callback, copies its form values, overrides the chosen editors and posts DXUPDATE;
 * Save therefore has to follow an Open of the matching tab. Stored results are read back one value
 * at a time with Value. The rename tests drive the product name row's btnSave and btnCancel
 * buttons.
 */
using System.Text.RegularExpressions;
using Xunit;

// Product details (management/Exch_Product_Details.aspx).
public class ProductDetailsTests
{
    readonly int product = (int)Db.Insert("master_products", new() { ["products_name"] = Db.Unique("Product ") }, "products_id");
    readonly Browser browser = Browser.SignIn("Exch_Product_Details.aspx");
    /// <summary>
    /// Segment ids are looked up by short name and inserted only when missing, so every instance
    /// reuses one row per name.
    /// </summary>
    readonly int nse = Segment("NSE"), bse = Segment("BSE");

    /// <summary>
    /// A null from Db.Scalar means no row matched; the ?? then inserts the segment and uses the
    /// returned id.
    /// </summary>
    static int Segment(string name) => Convert.ToInt32(Db.Scalar("select exchangesegment_id from master_exchangesegments where exchange_shortname='" + name + "'")
        ?? Db.Insert("master_exchangesegments", new() { ["exchange_shortname"] = name }, "exchangesegment_id"));

    string Open(string flag) => browser.Get("management/Exch_Product_Details.aspx?id=" + product + "&Flag=" + flag);

    static object Value(string sql) => Db.Scalar(sql);

    // The grid's edit row (DXADDNEW or DXSTARTEDIT:n) filled in and sent with Update.
    string Save(string grid, string start, Dictionary<string, string> editors)
    {
        // The answer is checked for the editing row first, so a failed start fails here rather
        // than later as a missing update.
        string edit = browser.Callback(grid, start);
        Assert.Contains("dxgvEditingRow", edit);
        var fields = Browser.FormValues(edit);
        // Editor inputs are named grid$E$field, so each given value replaces the one read from the
        // edit row, and every other field is posted back as read.
        foreach (var p in editors) fields[grid + "$E$" + p.Key] = p.Value;
        return browser.Callback(grid, "DXUPDATE", fields);
    }

    [Fact]
    public void ExchangeListingsOfAProduct()
    {
        Db.Insert("master_equity", new() { ["equity_productid"] = product, ["equity_exchsegmentid"] = nse, ["equity_tickersymbol"] = "INFY", ["equity_series"] = "EQ" });
        Db.Insert("master_equity", new() { ["equity_productid"] = product, ["equity_exchsegmentid"] = bse, ["equity_tickersymbol"] = "500209", ["equity_series"] = "A" });
        // The test expects the rows in insert order, with segment short name and ticker symbol as
        // adjacent cells.
        var rows = Browser.Rows(Open("Exc"), "grdExchDetails");
        Assert.Equal(2, rows.Count);
        Assert.Contains("|NSE|INFY|", rows[0]);
        Assert.Contains("|BSE|500209|", rows[1]);
    }

    [Fact]
    public void AddAListingThenEditIt()
    {
        Open("Exc");
        // The series is sent with spaces around it and must be stored trimmed; the trading lot,
        // left unset, must be stored as 0.
        string html = Save("grdExchDetails", "DXADDNEW", new() { ["Exchange_ShortName"] = bse.ToString(), ["Equity_TickerSymbol"] = "WIPRO", ["Equity_Series"] = " EQ ", ["active"] = "Y" });
        Assert.Contains("|BSE|WIPRO|", Assert.Single(Browser.Rows(html, "grdExchDetails")));
        Assert.Equal(0m, Value("select equity_tradinglot from master_equity where equity_productid=" + product));
        Assert.Equal("EQ", Value("select equity_series from master_equity where equity_productid=" + product));

        // Editing row 0 moves the listing to the other segment and sets lot 50 and stamp N, while
        // the ticker stays as added.
        html = Save("grdExchDetails", "DXSTARTEDIT:0", new() { ["Exchange_ShortName"] = nse.ToString(), ["Equity_TradingLot"] = "50", ["Equity_Stamp"] = "N" });
        Assert.Contains("|NSE|WIPRO|", Assert.Single(Browser.Rows(html, "grdExchDetails")));
        Assert.Equal(50m, Value("select equity_tradinglot from master_equity where equity_productid=" + product));
        Assert.Equal("N", Value("select equity_stamp from master_equity where equity_productid=" + product));
    }

    [Fact]
    public void CorporateActionsListedAddedAndEdited()
    {
        Db.Insert("trans_corporateactions", new() { ["corpaction_productseriesid"] = product, ["corpaction_type"] = "Bonus", ["corpaction_ratio"] = "1:1" });
        Open("CA");
        Assert.Contains("|Bonus|", Assert.Single(Browser.Rows(browser.Html, "grdCropActionDetails")));
        // The record date is given year first, and the later check expects it stored as that
        // calendar day.
        string html = Save("grdCropActionDetails", "DXADDNEW", new() { ["CorpAction_Type"] = "Dividend", ["CorpAction_RecordDate"] = "2026-03-05", ["CorpAction_DividendAmount"] = "7.5" });
        Assert.Equal(2, Browser.Rows(html, "grdCropActionDetails").Count);
        Assert.Equal(7.5m, Value("select corpaction_dividendamount from trans_corporateactions where corpaction_type='Dividend' and corpaction_productseriesid=" + product));
        // Index 1 is the second shown row, which is the Dividend added above after the seeded
        // Bonus.
        Save("grdCropActionDetails", "DXSTARTEDIT:1", new() { ["CorpAction_Remarks"] = "Final" });
        Assert.Equal("Final", Value("select corpaction_remarks from trans_corporateactions where corpaction_type='Dividend' and corpaction_productseriesid=" + product));
        Assert.Equal(new DateTime(2026, 3, 5), Value("select corpaction_recorddate from trans_corporateactions where corpaction_type='Dividend' and corpaction_productseriesid=" + product));
    }

    [Fact]
    public void DailyStatisticsHoldOnlyTheDatesAsked()
    {
        // Closes are 100 plus the day, so days 1, 10 and 20 give 101, 110 and 120; the asked range
        // from the 5th to the 25th keeps only 110 and 120.
        foreach (var day in new[] { 1, 10, 20 })
            Db.Insert("trans_dailystatistics", new() { ["dailystat_productid"] = product, ["dailystat_date"] = new DateTime(2026, 3, day), ["dailystat_close"] = 100m + day });
        Open("SR");
        string html = browser.Click("btnShow", new() { ["fromdate"] = "05-03-2026", ["ToDate"] = "25-03-2026" });
        var rows = Browser.Rows(html, "grdDailyStatDetails");
        Assert.Equal(2, rows.Count);
        Assert.Contains("|110.0000|", rows[0]);
        Assert.Contains("|120.0000|", rows[1]);
        // The grid's more-info link carries the product id, HTML-encoded in single quotes.
        Assert.Contains("OnMoreInfoClick(&#39;" + product + "&#39;", html);
    }

    [Fact]
    public void IssuedCapitalAndIndexMembership()
    {
        Db.Insert("master_issuedcapital", new() { ["issuedcapital_productid"] = product, ["issuedcapital_date"] = new DateTime(2026, 1, 1), ["issuedcapital_shares"] = 1000L, ["issuedcapital_facevalue"] = 5m });
        Db.Insert("master_indexmember", new() { ["indexmember_productid"] = product, ["indexmember_indexname"] = "NIFTY 50", ["indexmember_weight"] = 6.5m });
        // The third figure is shares times face value: 1000 × 5 = 5000.
        Assert.Contains("|1000|5.0000|5000.0000|", Assert.Single(Browser.Rows(Open("IC"), "grdIssueCapitalDetails")));
        Assert.Contains("|NIFTY 50|", Assert.Single(Browser.Rows(Open("IxM"), "grdIndexMember")));
    }

    [Fact]
    public void RenameTheProductDroppingQuotes()
    {
        Open("Exc");
        // The single quote is stripped before saving, and the name input is gone from the answer,
        // so the rename row closes after a save.
        string html = browser.Click("btnSave", new() { ["txtProductName"] = "Infosys O'Neil" });
        Assert.Equal("Infosys ONeil", Value("select products_name from master_products where products_id=" + product));
        Assert.DoesNotContain("txtProductName", html);
    }

    [Fact]
    public void RenameOnlyThisProductShowingTheNameAsText()
    {
        string name = (string)Value("select products_name from master_products where products_id=" + product);
        // A second product with the same name shows that a rename changes only the product with
        // this id.
        int twin = (int)Db.Insert("master_products", new() { ["products_name"] = name }, "products_id");
        Open("Exc");
        // A save without a session must leave the name unchanged.
        browser.WithoutSession().Click("btnSave", new() { ["txtProductName"] = "Stranger" });
        Assert.Equal(name, Value("select products_name from master_products where products_id=" + product));
        // The name comes back HTML-encoded, as text and not markup.
        Assert.Contains("&lt;b&gt;Wipro&lt;/b&gt;", browser.Click("btnSave", new() { ["txtProductName"] = "<b>Wipro</b>" }));
        Assert.Equal(name, Value("select products_name from master_products where products_id=" + twin));
        // The IC tab must not render the name as raw markup either.
        Assert.DoesNotContain("<b>Wipro</b>", Open("IC"));
    }

    [Fact]
    public void EditAListingWithoutSttOrStamp()
    {
        Db.Insert("master_equity", new() { ["equity_productid"] = product, ["equity_exchsegmentid"] = nse, ["equity_tickersymbol"] = "TCS" });
        Open("Exc");
        // Active and stamp are sent blank, and the test expects STT to stay database null while
        // the lot becomes 25.
        Save("grdExchDetails", "DXSTARTEDIT:0", new() { ["Exchange_ShortName"] = nse.ToString(), ["Equity_TradingLot"] = "25", ["active"] = "", ["Equity_Stamp"] = "" });
        Assert.Equal(25m, Value("select equity_tradinglot from master_equity where equity_productid=" + product));
        Assert.Equal(DBNull.Value, Value("select equity_stt from master_equity where equity_productid=" + product));
    }

    [Fact]
    public void CancelClosesTheRenameRow()
    {
        Open("IC");
        Assert.Contains("txtProductName", browser.Html);
        // Cancel removes the rename input from the page.
        Assert.DoesNotContain("txtProductName", browser.Click("btnCancel"));
    }
}
