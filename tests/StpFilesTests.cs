/*
 * Tests the STP files page. The page lists a settlement's contract notes for a company and a
 * provider type, generates files from the ticked notes and serves them zipped. A static
 * constructor adds the settlement row, and each instance signs in with the company, settlement and
 * financial year as its last choices. Note seeds a contract note with one buy and one sell trade,
 * and Show lists the notes. GenerateAndDownload must follow Show, because it generates from the
 * ticked notes and reads the zip back as lines per entry.
 */
using System.IO.Compression;
using Xunit;

// STP files of contract notes (management/StpFiles.aspx).
public class StpFilesTests
{
    /// <summary>
    /// Note splits the settlement into its first seven characters and a one-character type suffix.
    /// </summary>
    const string Settlement = "2026001N", FinYear = "2026-2027";
    readonly string company = Db.Unique("C");
    readonly Browser browser;

    static StpFilesTests()
    {
        // Inserted only when absent, so later runs reuse it; its start date appears in the
        // generated file names.
        if (Db.Scalar("select 1 from master_settlements where settlements_number='2026001'") == null)
            Db.Insert("master_settlements", new() { ["settlements_number"] = "2026001", ["settlements_typesuffix"] = "N", ["settlements_finyear"] = FinYear, ["settlements_startdatetime"] = new DateTime(2026, 1, 5) });
    }

    public StpFilesTests()
    {
        browser = Browser.SignIn(new Dictionary<string, object> { ["user_lastcompany"] = company, ["user_lastsettno"] = Settlement, ["user_lastfinyear"] = FinYear }, "StpFiles.aspx");
        browser.Get("management/StpFiles.aspx");
    }

    string Client(string provider)
    {
        string id = Db.Unique("K");
        Db.Insert("tbl_master_contact", new() { ["cnt_internalid"] = id, ["cnt_firstname"] = "Client" + id, ["cnt_ucc"] = "U" + id, ["cnt_stpprovider"] = provider });
        return id;
    }

    string Note(string client, string settlement = Settlement, string companyId = null, DateTime? generated = null)
    {
        string number = Db.Unique("N");
        Db.Insert("trans_contractnotes", new()
        {
            ["contractnotes_customerid"] = client, ["contractnotes_number"] = number, ["contractnotes_settlementnumber"] = settlement[..7],
            ["contractnotes_settlementtype"] = settlement[7..], ["contractnotes_finyear"] = FinYear, ["contractnotes_companyid"] = companyId ?? company,
            ["contractnotes_segmentid"] = 1, ["contractnotes_stptype"] = generated == null ? null : "F", ["contractnotes_stpgeneratedatetime"] = generated,
        });
        foreach (var (security, side) in new[] { ("INFY", "B"), ("TCS", "S") })
            Db.Insert("trans_contracttrades", new() { ["ct_contractnumber"] = number, ["ct_customerid"] = client, ["ct_security"] = security, ["ct_buysell"] = side, ["ct_quantity"] = 10, ["ct_price"] = 101.5m });
        return number;
    }

    /// <summary>
    /// Without clients, every client's notes are listed; otherwise clientid carries the ids as
    /// given.
    /// </summary>
    string Show(string type, string clients = null) => browser.Click("btnshow", new()
    {
        ["ddlType"] = type, ["rdClient"] = clients == null ? "rdClientAll" : "rdClientSelected", ["clientid"] = clients ?? "",
    });

    // Generates the ticked notes' files and downloads the zip: entry name → lines.
    Dictionary<string, string[]> GenerateAndDownload()
    {
        // The generate reply must carry the dispalycreate script call before the download is asked
        // for.
        Assert.Contains("dispalycreate();", browser.Click("btnGenerate"));
        browser.Click("btndownload");
        Assert.Equal("application/octet-stream", browser.Response.Content.Headers.ContentType.MediaType);
        using var zip = new ZipArchive(new MemoryStream(browser.Response.Content.ReadAsByteArrayAsync().Result));
        // Empty entries are dropped, and each file is split into lines with any trailing CR
        // removed.
        return zip.Entries.Where(e => e.Length > 0).ToDictionary(e => e.FullName,
            e => new StreamReader(e.Open()).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray());
    }

    [Fact]
    public void NotesOfAllClientsOfAProvider()
    {
        // Type 0 lists only clients whose provider is F, so the N client's note is left out.
        string a = Note(Client("F")), b = Note(Client("F")), other = Note(Client("N"));
        string html = Show("0");
        Assert.Contains("dispaly();", html);
        // Counting the note-number labels gives exactly the two F notes.
        Assert.Equal(2, html.Split("lblContractNotes_Number").Length - 1);
        Assert.Contains(a, html);
        Assert.Contains(b, html);
        Assert.DoesNotContain(other, html);
    }

    [Fact]
    public void NotesOfChosenClients()
    {
        string chosen = Client("N"), other = Client("F");
        string note = Note(chosen), left = Note(other);
        // The chosen client id is sent wrapped in single quotes.
        string html = Show("1", "'" + chosen + "'");
        Assert.Contains(note, html);
        Assert.DoesNotContain(left, html);
    }

    [Theory]
    [InlineData("0", ":20C::SEME//", ".txt")]
    [InlineData("2", "CNH|", ".txt")]
    public void FilesOfTheTickedNotesZipped(string type, string line, string extension)
    {
        // Type 0 pairs with provider F and type 2 with S; the test expects the note number in the
        // matching line for type 0 and the client id for type 2.
        string client = Client(type == "0" ? "F" : "S");
        string note = Note(client);
        Show(type);
        var file = Assert.Single(GenerateAndDownload());
        // The file name ends with the note number and the settlement start date as ddMMyyyy.
        Assert.EndsWith("_" + note + "_05012026" + extension, file.Key);
        Assert.Contains(file.Value, l => l.StartsWith(line) && l.Contains(type == "0" ? note : client));
        Assert.Contains(file.Value, l => l.Contains("INFY"));
    }

    [Fact]
    public void NseitJoinsAClientsNotesIntoOneFileWithNumberedLines()
    {
        string client = Client("N");
        string first = Note(client), second = Note(client);
        Show("1");
        var file = Assert.Single(GenerateAndDownload());
        Assert.EndsWith(".CSV", file.Key);
        // Two notes of two trades each give four lines, numbered from 1 and followed by the client
        // id.
        Assert.Equal(4, file.Value.Length);
        for (int i = 0; i < 4; i++) Assert.StartsWith((i + 1) + "|" + client + "|", file.Value[i]);
        Assert.Equal(2, file.Value.Count(l => l.Contains("|" + first + "|")));
        Assert.Equal(2, file.Value.Count(l => l.Contains("|" + second + "|")));
    }

    [Fact]
    public void DownloadMarksTheNotesGenerated()
    {
        string note = Note(Client("F"));
        Show("0");
        GenerateAndDownload();
        // After download, the note holds type F, a generation time and the signed-in user.
        Assert.Equal("F", Db.Scalar("select contractnotes_stptype from trans_contractnotes where contractnotes_number='" + note + "'"));
        Assert.NotNull(Db.Scalar("select contractnotes_stpgeneratedatetime from trans_contractnotes where contractnotes_number='" + note + "'"));
        Assert.Equal(browser.UserId, Db.Scalar("select contractnotes_stpgeneratedby from trans_contractnotes where contractnotes_number='" + note + "'"));
    }

    [Fact]
    public void ASettlementWithNoNotesSaysNoRecord()
    {
        // The only note lies in another settlement, so the chosen settlement lists none.
        Note(Client("F"), settlement: "2026002N");
        Assert.Contains("NORECORD();", Show("0"));
    }

    [Fact]
    public void AfterTheSessionEndsShowSendsToSignIn() =>
        Assert.Contains("btnLogin", browser.WithoutSession().Click("btnshow", new() { ["ddlType"] = "0" }));

    [Fact]
    public void GeneratedNotesComeUntickedAndOtherCompaniesAreLeftOut()
    {
        string client = Client("F");
        // A fresh note, one already generated, and one under another company.
        string fresh = Note(client), done = Note(client, generated: new DateTime(2026, 1, 6)), elsewhere = Note(client, companyId: Db.Unique("C"));
        string html = Show("0");
        Assert.DoesNotContain(elsewhere, html);
        // The test expects only the fresh note's chkSelect among the form values, while the
        // generated note is still listed.
        var ticked = Browser.FormValues(html).Where(f => f.Key.EndsWith("chkSelect")).ToList();
        Assert.Single(ticked);
        Assert.Contains("FT-ISO15022", html);
        Assert.Contains(fresh, html);
        Assert.Contains(done, html);
    }
}
