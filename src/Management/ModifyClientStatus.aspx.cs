/*
 * Web page that finds inactive clients of a selected company as of a trade date and can change
 * their status. On first load it fills the company and client-status combos and sets the trade
 * date to the database server's date. A callback panel runs both actions through ExecProc, which
 * calls the FetchSetStatus_InActiveClient procedure. Mode E fetches matching clients and keeps the
 * table in session, and mode S applies the chosen status. The export button writes that session
 * table to Excel, so it depends on an earlier E callback in the same session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;

public partial class Management_ModifyClientStatus : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    DBEngine oDBEngine;
    GenericMethod oGenericMethod;
    GenericStoreProcedure oGenericStoreProcedure;
    /// <summary>
    /// oAspxHelper is assigned only in BindCompany, so BindClientStatus relies on BindCompany
    /// having run first in the same request.
    /// </summary>
    AspxHelper oAspxHelper;

    DataTable dtTemp = new DataTable();

    void BindCompany()
    {
        oGenericMethod = new GenericMethod();
        dtTemp = new DataTable();
        oAspxHelper = new AspxHelper();

        dtTemp = oGenericMethod.GetCompanyDetail();

        // Taking distinct CompanyID and Company pairs collapses repeated detail rows, so each
        // company appears once in the combo.
        DataTable dtUniqueCompany = new DataView(dtTemp).ToTable(true, "CompanyID", "Company");

        oAspxHelper.Bind_Combo(this.CmbCompany, dtUniqueCompany, "Company", "CompanyID", 0);
    }
    void BindClientStatus()
    {
        oGenericMethod = new GenericMethod();
        oAspxHelper.Bind_Combo(this.CmbClntStatus, oGenericMethod.GetContactStatus(), "ContactStatus", "ID", 0);
    }
    /// <summary>
    /// Builds the procedure's parameters from the page controls and the session user, runs the
    /// procedure and returns its rows or null.
    /// </summary>
    private DataTable ExecProc()
    {
        string strFetchRecord = string.Empty;
        string strSetStatus = string.Empty;

        // E means fetch: FetchSet is F and SetStatus is a fixed N. Any other value means set:
        // FetchSet is S and SetStatus is the status chosen in CmbClntStatus.
        if (this.CmbExec.SelectedItem.Value.ToString() == "E")
        {
            strFetchRecord = "F";
            strSetStatus = "N";
        }
        else
        {
            strFetchRecord = "S";
            strSetStatus = CmbClntStatus.SelectedItem.Value.ToString();
        }

        // Each entry is a pipe-delimited spec of name, database type, size, value and direction.
        // The trade date is sent as yyyy-MM-dd text in an NVARCHAR of size 20. Convert.ToInt16
        // throws OverflowException when the session user ID falls outside -32768 to 32767.
        string[] strSqlParameterInfo = new string[6]
                                     {
                                         "Companyid|" +
                                         GenericStoreProcedure.ParamDBType.NVARCHAR + "|" + 10 + "|" +
                                         CmbCompany.SelectedItem.Value.ToString() + "|" +
                                         GenericStoreProcedure.ParamType.In,
                                         "TradeDate|" + GenericStoreProcedure.ParamDBType.NVARCHAR + "|" + 20 +
                                         "|" + Convert.ToDateTime(DtTradeDate.Value).ToString("yyyy-MM-dd") + "|" +
                                         GenericStoreProcedure.ParamType.In,
                                         "Days|" + GenericStoreProcedure.ParamDBType.INT + "|" + 4 + "|" + 
                                         txtDormantDay.Text + "|" + GenericStoreProcedure.ParamType.In,
                                         "FetchSet|" + GenericStoreProcedure.ParamDBType.CHAR + "|" + 1 + "|" +
                                         strFetchRecord + "|" + GenericStoreProcedure.ParamType.In,
                                         "SetStatus|" + GenericStoreProcedure.ParamDBType.CHAR + "|" + 2 + "|" +
                                         strSetStatus + "|" + GenericStoreProcedure.ParamType.In,
                                         "UserID|" + GenericStoreProcedure.ParamDBType.INT + "|" + 4 + "|" +
                                         Convert.ToInt16(Session["UserID"]) + "|" +
                                         GenericStoreProcedure.ParamType.In
                                     };

        GenericStoreProcedure oGenericStoreProcedure = new GenericStoreProcedure();
        oGenericMethod = new GenericMethod();
        DataTable dt = new DataTable();

        // The same spec array and procedure name go to the preparing call and then to the call
        // that returns the rows.
        oGenericStoreProcedure.PrepareExecuteSpContent(strSqlParameterInfo, "FetchSetStatus_InActiveClient");
        dt = oGenericStoreProcedure.Procedure_DataTable(strSqlParameterInfo, "FetchSetStatus_InActiveClient");
        // The table is returned only when isObjNull reports false for it. Otherwise callers get
        // null and test for it.
        if (oGenericMethod.isObjNull("DT", dt, 1) == false)
            return dt;
        else
            return null;
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Redirect with true ends the response, so a request without a session user never reaches
        // the binding code below.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            Response.Redirect("~/Login.aspx", true);
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        // Combos and the date are filled only on the first load, so postbacks and callbacks keep
        // the user's selections.
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "PageLoad", "<script>Page_Load();</script>");
            BindCompany();
            BindClientStatus();
            // The default trade date comes from the database server's clock, not from the web
            // server's clock.
            oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
            DateTime dt = oDBEngine.GetDate();
            DtTradeDate.Value = dt;
        }
    }
    protected void btnExport_Click(object sender, EventArgs e)
    {
       
        // This table is the one stored by an earlier E callback. No procedure call happens here.
        DataTable dt = (DataTable)Session["ExecProc"];
        GenericExcelExport oGenericExcelExport = new GenericExcelExport();
        oGenericMethod = new GenericMethod();
        string folderPath = "";
        // Colons and spaces are stripped from the timestamp so the file name contains neither.
        string strDate = oGenericMethod.GetDate(113);
        string strDateSub = strDate.Replace(":", "");
        strDateSub = strDateSub.Replace(" ", "");
        string FileName = "ClientStatus_" + strDateSub;

        folderPath = "~/Documents/";

        string[] strHeaderRow = new string[] { "Clients Status till Date (" + DtTradeDate.Date.ToString("dd-MM-yyyy") + ")" };
       
        string[] strColVisible;
        string[] strColNameWidth;
        string[] strColNameAlignment;
        string Version = "2007";

        // The visibility, width and alignment arrays each hold nine positional entries, one for
        // each exported column in order.
        strColVisible = new string[]  {
                                            "V","V","V","V","V","V","V","V","V"
                                      };

        strColNameWidth = new string[]  {
                                            "10","40","10","40","12","12","40","15","15"
                                        };

        strColNameAlignment = new string[]  {
                                                "7","35","7","35","15","15","30","15","15"
                                            };

        oGenericExcelExport.ExportToExcel(strColVisible, strColNameWidth, strColNameAlignment, dt, Server.MapPath(folderPath), Version, FileName, strHeaderRow, null);
    }
    protected void CbpButtons_Callback(object source, CallbackEventArgsBase e)
    {
        CbpButtons.JSProperties["cpExcel"] = null;
        oGenericMethod = new GenericMethod();
        String strPara = e.Parameter;
        // Only the first ~-separated token picks the action. Any other token leaves only cpExcel
        // cleared.
        String[] strStatus = strPara.Split('~');

        if (strStatus[0] == "E")
        {
            // The result is kept in session so the later export click can read it. cpWhichCall
            // tells the client whether any rows came back.
            Session["ExecProc"] = ExecProc();
            if (Session["ExecProc"] != null)
                CbpButtons.JSProperties["cpWhichCall"] = "ExportExcel";
            else
                CbpButtons.JSProperties["cpWhichCall"] = "NoData";
        }
        else if (strStatus[0] == "S")
        {
            dtTemp = new DataTable();
            dtTemp = ExecProc();
            // For the set action, isObjNull returning true is reported to the client as a
            // successful update.
            if (oGenericMethod.isObjNull("DT", dtTemp))
                CbpButtons.JSProperties["cpWhichCall"] = "UpdtSuccess";
            else
                CbpButtons.JSProperties["cpWhichCall"] = "UpdtFail";
        }
    }
}
