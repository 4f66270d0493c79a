/*
 * Checks sign-in: a signed-in browser sees the stamp register link, wrong credentials leave it
 * out, and a user whose rights cover only another page is sent back to Login.aspx.
 */
using Xunit;

// The SQL Server stand-in, the database and the sign-in that starts the site.
public class DatabaseTests
{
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
        // Rights here cover only the phone page, so asking for the stamp register must redirect to
        // the login page.
        var browser = Browser.SignIn("frmPhone.aspx");
        browser.Get("management/frm_stampregister_iframeFo.aspx");
        Assert.StartsWith("Login.aspx", browser.Url);
    }
}
