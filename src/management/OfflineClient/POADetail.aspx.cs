/*
 * When the page is first requested with the query value id equal to "ADD", the named detail tabs
 * are hidden in OnPreInit, before the page loads its controls. On every request the session value
 * KeyVal is read into the ID field. The page keeps no other state, and the grid's
 * editor-initialize handler does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxClasses;
using DevExpress.XtraPrinting;
using System.Web.Services;
using System.Data.OleDb;
using DevExpress.Web.ASPxTabControl;
using Ionic.Zip;
using DevExpress.Web.ASPxHiddenField;
using DevExpress.Web.ASPxEditors;

//Data Access Layer
using DataAccessLayer;
using BusinessLogicLayer;
public partial class management_OfflineClient_POADetail : System.Web.UI.Page
{
    /// <summary>
    /// Holds the session KeyVal as an integer. Convert.ToInt32 turns a missing (null) session value
    /// into 0.
    /// </summary>
    Int32 ID;


    protected override void OnPreInit(EventArgs e)
    {
        // Runs only on the initial GET, so a postback of the same page leaves the tab visibility
        // alone.
        if (!IsPostBack)
        {
            if (Request.QueryString["id"] == "ADD")
            {
                // Must run before base.OnPreInit so the tabs are hidden before the page goes any
                // further.
                DisableTabPages();
            }
        }
        base.OnPreInit(e);
    }

    /// <summary>
    /// The result of each FindByName is used without a null check, so every one of these nine tab
    /// names must exist in ASPxPageControl1.
    /// </summary>
    public void DisableTabPages()
    {
        TabPage tabPage = ASPxPageControl1.TabPages.FindByName("General");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("FirstHolder");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("SecondHolder");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("ThirdHolder");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Nominee");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("BankRelated");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Address");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("AuthorizedSignatories");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Signature");
        tabPage.Visible = false;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A string session value such as "12" gives 12, null gives 0, and a non-numeric string
        // throws FormatException.
        ID = Convert.ToInt32(HttpContext.Current.Session["KeyVal"]);
    }
    protected void POADetailGrid_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewEditorEventArgs e)
    {

    }
}
