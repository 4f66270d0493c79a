/*
 * Checks that plain pages answer without sign-in: the phone page returns 200 with a form, and the
 * POA detail page hides its tabs when adding but shows all nine for an existing id.
 */
using Xunit;

// The site starts and its plain pages open.
public class SiteTests
{
    [Fact]
    public void PhonePageOpens()
    {
        var browser = new Browser();
        browser.Get("management/cdslHolding/frmPhone.aspx");
        Assert.Equal(200, (int)browser.Response.StatusCode);
        Assert.Contains("<form", browser.Html);
    }

    [Fact]
    public void PoaDetailHidesTabPagesWhenAdding()
    {
        var browser = new Browser();
        browser.Get("management/OfflineClient/POADetail.aspx?id=ADD");
        Assert.DoesNotContain("data-name=", browser.Html);
        browser.Get("management/OfflineClient/POADetail.aspx?id=7");
        foreach (var tab in new[] { "General", "FirstHolder", "SecondHolder", "ThirdHolder", "Nominee", "BankRelated", "Address", "AuthorizedSignatories", "Signature" })
            Assert.Contains("data-name=\"" + tab + "\"", browser.Html);
    }
}
