/*
 * On the sign-in click, looks up tbl_master_user for a row matching the typed id and password and
 * shows a message if there is none. Otherwise it copies the user's id, segment, company,
 * financial-year and settlement fields into session keys and swaps the login panel for the pages
 * panel.
 */
using System;
using System.Configuration;
using System.Data;

/// <summary>The site's start: checks the user against tbl_master_user and fills the session the pages read.</summary>
public partial class Login : System.Web.UI.Page
{
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        // Each single quote is doubled so the typed text stays inside its SQL string literal.
        DataTable user = oDBEngine.GetDataTable("tbl_master_user",
            "user_id, user_segid, user_lastsegment, user_exchangesegmentid, user_lastcompany, user_lastfinyear, user_lastsettno",
            "user_loginid='" + txtUserId.Text.Replace("'", "''") + "' and user_password='" + txtPassword.Text.Replace("'", "''") + "'");
        if (user.Rows.Count == 0)
        {
            lblMessage.Text = "Wrong user id or password.";
            return;
        }
        // If several rows match, only the first is used.
        DataRow row = user.Rows[0];
        Session["userid"] = row["user_id"].ToString();
        Session["usersegid"] = row["user_segid"].ToString();
        Session["userlastsegment"] = row["user_lastsegment"].ToString();
        Session["ExchangeSegmentID"] = row["user_exchangesegmentid"].ToString();
        Session["LastCompany"] = row["user_lastcompany"].ToString();
        Session["LastFinYear"] = row["user_lastfinyear"].ToString();
        Session["LastSettNo"] = row["user_lastsettno"].ToString();
        lblMessage.Text = "Signed in.";
        pnlLogin.Visible = false;
        pnlPages.Visible = true;
    }
}
