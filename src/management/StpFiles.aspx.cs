/*
 * Lists contract notes for the session's last settlement, company and segment, builds one export
 * file per client through the stored procedure Sp_STPFILES, zips the per-user batch folder and
 * streams the zip back. The Show button runs fn_client, which fills the grid, keeps the rows in
 * ViewState["contract"] and pre-ticks rows through chkgenerate. The Generate button runs chkNSEiT
 * or chkforFTISO15022 to build ViewState["contractsp"], then procedure, which calls one
 * createfiles method per client that returns rows, and then ZIPFILES. Download marks the ticked
 * notes and sends the zip found at ViewState["filespath"] plus ".zip". StrDateTime and the session
 * user id name the batch folder, so the file writers and ZIPFILES must run in the same request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.Server;
using EntityLayer.CommonELS;
using System.IO;
using Ionic;
using Ionic.Zip;

public partial class management_StpFiles : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.HiddenField clientid;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected System.Web.UI.WebControls.DropDownList ddlType;
    protected System.Web.UI.WebControls.TextBox txtSelectionID;
    protected System.Web.UI.WebControls.DropDownList cmbsearchOption;
    protected System.Web.UI.WebControls.ListBox lstSlection;
    protected System.Web.UI.WebControls.RadioButton rdClientAll;
    protected System.Web.UI.WebControls.RadioButton rdClientSelected;
    protected System.Web.UI.WebControls.Button btnshow;
    protected System.Web.UI.UpdateProgress UpdateProgress1;
    protected System.Web.UI.WebControls.GridView grdcontract;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btndownload;
    protected System.Web.UI.WebControls.TextBox txtSelectionID_hidden;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Shared data access object built from the DBConnectionDefault app setting; the page's ad hoc
    /// queries and updates go through it.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Reused by procedure for each stored procedure call and reset before each fill, so after the
    /// loop it holds only the last client's result.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Client and contract-number pairs chosen for export, with CLIENT and CNTRNO string columns;
    /// chkNSEiT and chkforFTISO15022 build it and procedure reads it back from ViewState.
    /// </summary>
    DataTable dtsp = new DataTable();
    DataTable dtcontract;
    string path;
    /// <summary>
    /// Path relative to the site root, without extension, recorded in the export log for the file
    /// just written.
    /// </summary>
    string savefilepath;
    /// <summary>
    /// Absolute disk path, with extension, of the file the current createfiles call writes.
    /// </summary>
    string filespath;


    GenericMethod oGenericMethod;
    /// <summary>
    /// Batch stamp set on every Page_Load; it keeps one export folder name fixed within one
    /// request.
    /// </summary>
    string StrDateTime;

    protected void Page_PreInit(object sender, EventArgs e)
    {  
        

        // The page access check runs only on the first GET. Postbacks skip it.
        if (!IsPostBack)
        {
            // This local hides the path field; only the full request URL is passed to the access
            // check.
            string path = HttpContext.Current.Request.Url.ToString();

            oDBEngine.Call_CheckPageaccessebility(path);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a user id in session the user is sent to the login page; Redirect with true ends
        // the request, so the rest of Page_Load does not run.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            Response.Redirect("~/Login.aspx", true);
        }
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
        }
        // Built from the database server's date as day, month, year, then 12-hour hour, minute and
        // second with no AM/PM marker. Because it is rebuilt on every postback, Generate and its
        // zip step share one value, while Download relies on ViewState["filespath"] instead.
        StrDateTime = oDBEngine.GetDate().ToString("ddMMyyyyhhmmss");
    }
    /// <summary>
    /// Queries contract notes for the session's settlement, company and segment that have a null
    /// status, binds them to the grid, and tells the client script whether rows were found.
    /// </summary>
    private void fn_client()
    {
        // With "all clients", the provider code on the contact must match the chosen export type:
        // "0" needs 'F', "1" needs 'N', and any other value needs 'S'.
        if (rdClientAll.Checked == true)
        {
            if (ddlType.SelectedItem.Value == "0")//FT-ISO15022
            {
                // LastSettNo packs the settlement number in its first seven characters and the
                // settlement type in the eighth; for example "1234567W" gives number "1234567" and
                // type "W". CLIENTNAME joins first, middle and last names with no spaces between
                // them.
                dtcontract = oDBEngine.GetDataTable("Trans_ContractNotes,TBL_MASTER_CONTACT", " distinct ContractNotes_CustomerID,ContractNotes_Number,(isnull(rtrim(cnt_firstName),'')+isnull(rtrim(cnt_middleName),'')+isnull(rtrim(cnt_lastName),'')) AS CLIENTNAME,isnull(rtrim(cnt_UCC),'') AS UCC,case when ContractNotes_StpGenerateDateTime is null then null else convert(VARCHAR(20),ContractNotes_StpGenerateDateTime,100) end as StpGenerateDateTime,case when ContractNotes_StpType='N' then 'NSEiT' when ContractNotes_StpType='F' then 'FT-ISO15022' ELSE 'STeADY' END AS StpType", " ContractNotes_SettlementNumber='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and ContractNotes_SettlementType='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and cnt_internalid=ContractNotes_CustomerID and  ContractNotes_CompanyID='" + Session["LastCompany"].ToString() + "' and ContractNotes_SegmentID='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' AND cnt_stpprovider='F' and ContractNotes_Status is null", "ContractNotes_CustomerID");
            }
            else if (ddlType.SelectedItem.Value == "1")//NSEiT
            {
                dtcontract = oDBEngine.GetDataTable("Trans_ContractNotes,TBL_MASTER_CONTACT", " distinct ContractNotes_CustomerID,ContractNotes_Number,(isnull(rtrim(cnt_firstName),'')+isnull(rtrim(cnt_middleName),'')+isnull(rtrim(cnt_lastName),'')) AS CLIENTNAME,isnull(rtrim(cnt_UCC),'') AS UCC,case when ContractNotes_StpGenerateDateTime is null then null else convert(VARCHAR(20),ContractNotes_StpGenerateDateTime,100) end as StpGenerateDateTime,case when ContractNotes_StpType='N' then 'NSEiT' when ContractNotes_StpType='F' then 'FT-ISO15022' ELSE 'STeADY' END AS StpType", " ContractNotes_SettlementNumber='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and ContractNotes_SettlementType='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and cnt_internalid=ContractNotes_CustomerID and  ContractNotes_CompanyID='" + Session["LastCompany"].ToString() + "' and ContractNotes_SegmentID='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' AND cnt_stpprovider='N' and ContractNotes_Status is null", "ContractNotes_CustomerID");
            }
            else
            {
                dtcontract = oDBEngine.GetDataTable("Trans_ContractNotes,TBL_MASTER_CONTACT", " distinct ContractNotes_CustomerID,ContractNotes_Number,(isnull(rtrim(cnt_firstName),'')+isnull(rtrim(cnt_middleName),'')+isnull(rtrim(cnt_lastName),'')) AS CLIENTNAME,isnull(rtrim(cnt_UCC),'') AS UCC,case when ContractNotes_StpGenerateDateTime is null then null else convert(VARCHAR(20),ContractNotes_StpGenerateDateTime,100) end as StpGenerateDateTime,case when ContractNotes_StpType='N' then 'NSEiT' when ContractNotes_StpType='F' then 'FT-ISO15022' ELSE 'STeADY' END AS StpType", " ContractNotes_SettlementNumber='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and ContractNotes_SettlementType='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and cnt_internalid=ContractNotes_CustomerID and  ContractNotes_CompanyID='" + Session["LastCompany"].ToString() + "' and ContractNotes_SegmentID='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' AND cnt_stpprovider='S' and ContractNotes_Status is null", "ContractNotes_CustomerID");
            }
        }
        else
        {//SELECTED
            // The hidden field holds single-quoted ids, with embedded quotes doubled. The regex
            // takes each quoted item, turns '' back into ', and binds it as @client0, @client1 and
            // so on. For example, 'C1','O''B' gives @client0 = C1 and @client1 = O'B.
            List<SqlParameter> clients = new List<SqlParameter>();
            foreach (Match client in Regex.Matches(clientid.Value, "'((?:[^']|'')*)'"))
                clients.Add(new SqlParameter("@client" + clients.Count, client.Groups[1].Value.Replace("''", "'")));
            // For selected clients, any non-null provider is accepted, whatever export type is
            // chosen, and the ids reach the IN list only as parameters.
            dtcontract = oDBEngine.GetDataTable("Trans_ContractNotes,TBL_MASTER_CONTACT", " distinct ContractNotes_CustomerID,ContractNotes_Number,(isnull(rtrim(cnt_firstName),'')+isnull(rtrim(cnt_middleName),'')+isnull(rtrim(cnt_lastName),'')) AS CLIENTNAME,isnull(rtrim(cnt_UCC),'') AS UCC,case when ContractNotes_StpGenerateDateTime is null then null else convert(VARCHAR(20),ContractNotes_StpGenerateDateTime,100) end as StpGenerateDateTime,case when ContractNotes_StpType='N' then 'NSEiT' when ContractNotes_StpType='F' then 'FT-ISO15022' ELSE 'STeADY' END AS StpType", " ContractNotes_SettlementNumber='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and ContractNotes_SettlementType='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and cnt_internalid=ContractNotes_CustomerID and  ContractNotes_CompanyID='" + Session["LastCompany"].ToString() + "' and ContractNotes_SegmentID='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' AND cnt_stpprovider IS NOT NULL AND ContractNotes_CustomerID IN(" + string.Join(",", clients.ConvertAll(p => p.ParameterName)) + ") and ContractNotes_Status is null", "ContractNotes_CustomerID", clients.ToArray());
        }

        if (dtcontract.Rows.Count > 0)
        {
            grdcontract.DataSource = dtcontract;
            // The table is kept in ViewState so that chkgenerate and later postbacks can read it
            // without running the query again.
            ViewState["contract"] = dtcontract;
            grdcontract.DataBind();
            chkgenerate();
            dtcontract.Dispose();
            // The grid has already been bound and pre-ticked before the script that shows it is
            // registered.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "dispaly", "dispaly();", true);
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "NORECORD", "NORECORD();", true);
        }
    }
   
    protected void btnshow_Click(object sender, EventArgs e)
    {
        fn_client();
    }
    /// <summary>
    /// Ticks each grid row whose lblStpType label is empty and unticks the rest. It expects the
    /// grid to have one row for each stored table row, in the same order, because it indexes both
    /// with the same i.
    /// </summary>
    private void chkgenerate()
    {
        dtcontract = (DataTable)ViewState["contract"];
        for (int i = 0; i < dtcontract.Rows.Count; i++)
        {
            Label lblStpType = (Label)grdcontract.Rows[i].FindControl("lblStpType");
            CheckBox chkSelect = (CheckBox)grdcontract.Rows[i].FindControl("chkSelect");
            if (lblStpType.Text == "")
            {
                chkSelect.Checked = true;
            }
            else
            {
                chkSelect.Checked = false;
            }
        }
    }
    /// <summary>
    /// The order matters: the selection method writes ViewState["contractsp"], procedure reads it
    /// and writes files into the batch folder, and ZIPFILES then zips that folder using this
    /// request's StrDateTime.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Only type "1" groups contract numbers per client. Types "0" and "2" both send one row
        // per ticked contract note.
        if (ddlType.SelectedItem.Value == "1")//nsei
        {
            chkNSEiT();
        }
        else
        {
            chkforFTISO15022();
        }
        procedure();
        ZIPFILES();

        ScriptManager.RegisterStartupScript(this, this.GetType(), "dispaly", "dispalycreate();", true);
    }
    /// <summary>
    /// Copies each ticked grid row into dtsp as one CLIENT and CNTRNO pair, so procedure calls the
    /// stored procedure once for each contract note.
    /// </summary>
    private void chkforFTISO15022()
    {
        dtsp = new DataTable();
        dtsp.Clear();
        dtsp.Columns.Add("CLIENT", System.Type.GetType("System.String"));
        dtsp.Columns.Add("CNTRNO", System.Type.GetType("System.String"));
        Label lblcustomerid;
        Label lblContractNotes_Number;
        bool ischecked;
        DataRow dr;

        foreach (GridViewRow grdrow in grdcontract.Rows)
        {
            lblcustomerid = (Label)grdrow.FindControl("lblcustomerid");
            lblContractNotes_Number = (Label)grdrow.FindControl("lblContractNotes_Number");
            ischecked = ((CheckBox)grdrow.FindControl("chkSelect")).Checked;
            if (ischecked)
            {
                dr = dtsp.NewRow();
                dr["CLIENT"] = lblcustomerid.Text;
                dr["CNTRNO"] = lblContractNotes_Number.Text;
                dtsp.Rows.Add(dr);
            }
        }
        ViewState["contractsp"] = dtsp;
    }
    /// <summary>
    /// Like chkforFTISO15022, but it merges consecutive ticked rows of the same customer into one
    /// row with comma-joined contract numbers. For example, ticked rows (C1,101), (C1,102) and
    /// (C2,201) become (C1,"101,102") and (C2,"201").
    /// </summary>
    private void chkNSEiT()
    {
        string oldvalue = null, newvalue = null,cntrn=null;
        dtsp = new DataTable();
        dtsp.Clear();
        dtsp.Columns.Add("CLIENT", System.Type.GetType("System.String"));
        dtsp.Columns.Add("CNTRNO", System.Type.GetType("System.String"));
        Label lblcustomerid;
        Label lblContractNotes_Number;
        bool ischecked;
        DataRow dr;
        DataRow[] rows;

        foreach (GridViewRow grdrow in grdcontract.Rows)
        {
            lblcustomerid = (Label)grdrow.FindControl("lblcustomerid");
            lblContractNotes_Number = (Label)grdrow.FindControl("lblContractNotes_Number");
            ischecked = ((CheckBox)grdrow.FindControl("chkSelect")).Checked;
            if (ischecked)
            {
                dr = dtsp.NewRow();
                newvalue = lblcustomerid.Text;
                // oldvalue is null only for the first ticked row, and it moves only on ticked
                // rows. An unticked row between two ticked rows of the same customer therefore
                // does not end that customer's run.
                if (oldvalue == null)
                {
                    cntrn = lblContractNotes_Number.Text;
                    dr["CLIENT"] = lblcustomerid.Text;
                    dr["CNTRNO"] = cntrn;
                    dtsp.Rows.Add(dr);
                }
                else if (newvalue == oldvalue)
                {
                    // cntrn collects the numbers of the current run, and the row already added for
                    // this customer is found by CLIENT and given the longer list.
                    cntrn = cntrn + "," + lblContractNotes_Number.Text;
                    rows= dtsp.Select("CLIENT='" + newvalue + "'"); 
                    rows[0][1]= cntrn;
                    dtsp.AcceptChanges();
                }
                else if (newvalue != oldvalue)
                {
                    // A change of customer starts a new list and a new row.
                    cntrn = lblContractNotes_Number.Text;
                    dr["CLIENT"] = lblcustomerid.Text;
                    dr["CNTRNO"] = cntrn;
                    dtsp.Rows.Add(dr);
                }
                oldvalue = newvalue;
            }
        }
        ViewState["contractsp"] = dtsp;
    }
    /// <summary>
    /// Runs Sp_STPFILES once for each row in ViewState["contractsp"] and sends each non-empty
    /// result to the file writer for the chosen export type.
    /// </summary>
    private void procedure()
    {
        dtsp = (DataTable)ViewState["contractsp"];

        // Reads the settlement's start date as text; the first cell is passed to every call as
        // @DATE.
        string[,] strsettledate = oDBEngine.GetFieldValue("Master_Settlements", " cast(Settlements_StartDateTime as varchar)", " Settlements_Number='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and settlements_TypeSuffix='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and settlements_FinYear='" + HttpContext.Current.Session["LastFinYear"] + "'", 1);
        for (int i = 0; i < dtsp.Rows.Count; i++)
        {

            using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {
                using (SqlCommand cmd = new SqlCommand("Sp_STPFILES", sqlCon))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@SEGMENT", Convert.ToInt32(Session["usersegid"].ToString()));
                    cmd.Parameters.AddWithValue("@COMPANYTID", Session["LastCompany"].ToString());
                    // Unlike the queries, which split LastSettNo, the procedure receives the full
                    // value with the type character included.
                    cmd.Parameters.AddWithValue("@SETTNO", Session["LastSettNo"].ToString());
                    cmd.Parameters.AddWithValue("@EXPORTTYPE", ddlType.SelectedItem.Value);
                    cmd.Parameters.AddWithValue("@CNTRNO", dtsp.Rows[i]["CNTRNO"].ToString());
                    cmd.Parameters.AddWithValue("@CLIENT", dtsp.Rows[i]["CLIENT"].ToString());
                    cmd.Parameters.AddWithValue("@FINYEAR", HttpContext.Current.Session["LastFinYear"]);
                    cmd.Parameters.AddWithValue("@DATE",strsettledate[0,0]);
                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        // A timeout of 0 lets the procedure run without a time limit.
                        cmd.CommandTimeout = 0;
                        // Reset clears the tables and schema of the previous call, so table 0 is
                        // always this call's first result set.
                        ds.Reset();
                        da.Fill(ds);
                        // Table 0 acts as a header row carrying FILENAME1, FILEDATE and
                        // BatchNumber. A client whose header is empty produces no file.
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The whole result set travels through ViewState to the writer, which
                            // reads it back from there.
                            ViewState["dataset"] = ds;
                            if (ddlType.SelectedItem.Value == "1")//nsei
                            {
                                createfilesNSEiT();
                            }
                            else if (ddlType.SelectedItem.Value == "0")//ftiso
                            {
                                createfilesFTISO15022();
                            }
                            else//steady
                            {
                                createfilesSteady();
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Writes one .txt file from result tables 1 onward into
    /// Files_FTISO15022_{userid}_{StrDateTime}, then logs it through sp_Insert_ExportFiles.
    /// </summary>
    private void createfilesFTISO15022()
    {
        ds = (DataSet)ViewState["dataset"];
        if (ds.Tables[0].Rows.Count > 0)
        {

            // The file name is FILENAME1 and FILEDATE from the header joined by an underscore; the
            // log keeps this relative form without extension.
            savefilepath = "ExportFiles/STPFILES/" + ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString();
            filespath = Server.MapPath("../ExportFiles/STPFILES/Files_FTISO15022_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime + "/") + ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString() + ".txt";
            // Each level of the folder chain is created if missing, so the StreamWriter below can
            // open its path.
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/STPFILES")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/STPFILES"));
            }
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/STPFILES/Files_FTISO15022_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/STPFILES/Files_FTISO15022_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime));
            }
            // Holds the batch folder, not the file. Download appends ".zip" to it, which matches
            // the zip named after this folder.
            this.ViewState["filespath"] = Server.MapPath("../ExportFiles/STPFILES/Files_FTISO15022_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime);
            // With append false, an existing file is overwritten, so two clients whose header
            // gives the same name within one batch leave only the later file.
            using (StreamWriter writer = new StreamWriter(filespath, false))
            {

                // Table 0 is skipped because it is the header. Each row of the later tables
                // becomes one line.
                for (int t = 1; t < ds.Tables.Count; t++)
                {
                    int itemCount1 = ds.Tables[t].Columns.Count;
                    foreach (DataRow dr in ds.Tables[t].Rows)
                    {
                        for (int i = 0; i < itemCount1; i++)
                        {

                            // Fields are joined with no separator and null fields are dropped; for
                            // example ("AB", null, "12") is written as AB12.
                            if (!Convert.IsDBNull(dr[i]))
                            {
                                writer.Write(dr[i]);
                            }
                        }
                        writer.Write(writer.NewLine);
                    }
                }
            }

            string constr = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
            using (SqlConnection con = new SqlConnection(constr))
            {
                if (con.State != ConnectionState.Open)
                {
                    con.Open();
                }
                using (SqlCommand cmd = new SqlCommand("[sp_Insert_ExportFiles]", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@segid", Convert.ToInt32(Session["usersegid"].ToString()));
                    cmd.Parameters.AddWithValue("@file_type", "STPFILES");
                    // The logged name and batch number come from the header row, and the name
                    // carries the same .txt extension as the file on disk.
                    cmd.Parameters.AddWithValue("@file_name", ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString() + ".txt");
                    cmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["userid"]);
                    cmd.Parameters.AddWithValue("@batch_number", ds.Tables[0].Rows[0]["BatchNumber"].ToString());
                    cmd.Parameters.AddWithValue("@file_path", savefilepath);
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
    /// <summary>
    /// Writes and logs the file in the same way as createfilesFTISO15022, except that the batch
    /// folder is Files_STeADY_{userid}_{StrDateTime}.
    /// </summary>
    private void createfilesSteady()
    {
        ds = (DataSet)ViewState["dataset"];
        if (ds.Tables[0].Rows.Count > 0)
        {

            savefilepath = "ExportFiles/STPFILES/" + ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString();
            filespath = Server.MapPath("../ExportFiles/STPFILES/Files_STeADY_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime + "/") + ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString() + ".txt";
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/STPFILES")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/STPFILES"));
            }
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/STPFILES/Files_STeADY_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/STPFILES/Files_STeADY_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime));
            }
            this.ViewState["filespath"] = Server.MapPath("../ExportFiles/STPFILES/Files_STeADY_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime);
            using (StreamWriter writer = new StreamWriter(filespath, false))
            {
                for (int t = 1; t < ds.Tables.Count; t++)
                {
                    int itemCount = ds.Tables[t].Columns.Count;
                    foreach (DataRow dr in ds.Tables[t].Rows)
                    {
                        for (int i = 0; i < itemCount; i++)
                        {
                            if (!Convert.IsDBNull(dr[i]))
                            {
                                writer.Write(dr[i]);
                            }
                        }
                        writer.Write(writer.NewLine);
                    }
                }
            }

            string constr = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
            using (SqlConnection con = new SqlConnection(constr))
            {
                if (con.State != ConnectionState.Open)
                {
                    con.Open();
                }
                using (SqlCommand cmd = new SqlCommand("[sp_Insert_ExportFiles]", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@segid", Convert.ToInt32(Session["usersegid"].ToString()));
                    cmd.Parameters.AddWithValue("@file_type", "STPFILES");
                    cmd.Parameters.AddWithValue("@file_name", ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString() + ".txt");
                    cmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["userid"]);
                    cmd.Parameters.AddWithValue("@batch_number", ds.Tables[0].Rows[0]["BatchNumber"].ToString());
                    cmd.Parameters.AddWithValue("@file_path", savefilepath);
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
    /// <summary>
    /// Writes a pipe-delimited .CSV into Files_NSEiT_{userid}_{StrDateTime} and logs it like the
    /// other writers.
    /// </summary>
    private void createfilesNSEiT()
    {
        ds = (DataSet)ViewState["dataset"];
        if (ds.Tables[0].Rows.Count > 0)
        {

            savefilepath = "ExportFiles/STPFILES/" + ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString();
            filespath = Server.MapPath("../ExportFiles/STPFILES/Files_NSEiT_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime + "/") + ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString() + ".CSV";
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/STPFILES")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/STPFILES"));
            }
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/STPFILES/Files_NSEiT_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/STPFILES/Files_NSEiT_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime));
            }
            this.ViewState["filespath"] = Server.MapPath("../ExportFiles/STPFILES/Files_NSEiT_" + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime);
            // The line counter is local, so numbering starts at 1 for each client file and runs on
            // across all its detail tables.
            int linenumber = 1;
            using (StreamWriter writer = new StreamWriter(filespath, false))
            {
                for (int t = 1; t < ds.Tables.Count; t++)
                {
                    int itemCount1 = ds.Tables[t].Columns.Count;
                    foreach (DataRow dr in ds.Tables[t].Rows)
                    {
                        for (int i = 0; i < itemCount1; i++)
                        {
                            // A column named linenumber is overwritten with the running counter
                            // before it is written, whatever value the procedure returned.
                            if (ds.Tables[t].Columns[i].ColumnName == "linenumber")
                            {
                                dr[i] = linenumber;
                                linenumber = linenumber + 1;
                            }
                            // A null field is skipped together with its pipe, and the last column
                            // gets no pipe. For example, ("H", null, "X") gives H|X, while ("A",
                            // "B", null) gives A|B| with a trailing pipe.
                            if (!Convert.IsDBNull(dr[i]))
                            {
                                if (i == itemCount1 - 1)
                                {
                                    writer.Write(dr[i]);
                                }
                                else
                                {
                                    writer.Write(dr[i] + "|");
                                }
                            }
                        }
                        writer.Write(writer.NewLine);
                    }
                }
            }

            string constr = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
            using (SqlConnection con = new SqlConnection(constr))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand("[sp_Insert_ExportFiles]", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@segid", Convert.ToInt32(Session["usersegid"].ToString()));
                    cmd.Parameters.AddWithValue("@file_type", "STPFILES");
                    cmd.Parameters.AddWithValue("@file_name", ds.Tables[0].Rows[0]["FILENAME1"].ToString() + "_" + ds.Tables[0].Rows[0]["FILEDATE"].ToString() + ".CSV");
                    cmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["userid"]);
                    cmd.Parameters.AddWithValue("@batch_number", ds.Tables[0].Rows[0]["BatchNumber"].ToString());
                    cmd.Parameters.AddWithValue("@file_path", savefilepath);
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// Zips the current batch folder. The folder name is rebuilt from the same type prefix, user id
    /// and StrDateTime that the file writers used in this request.
    /// </summary>
    private void ZIPFILES()
    {
        
        string value = null;
        if (ddlType.SelectedItem.Value == "0")//ftiso
        {
            value = "FTISO15022_";
        }
        else if (ddlType.SelectedItem.Value == "1")//nsei
        {
            value = "NSEiT_";
        }
        else if (ddlType.SelectedItem.Value == "2")//steady
        {
            value = "STeADY_";
        }
        string sPath = Server.MapPath("../ExportFiles/STPFILES/");
        // The zip name equals the folder name, so Download's ViewState["filespath"] + ".zip"
        // points at the file named after it.
        string zipname= "Files_" + value + Convert.ToInt32(Session["userid"].ToString()) + "_" + StrDateTime;
        string chkfilepath = sPath + zipname;



        oGenericMethod = new GenericMethod();
        oGenericMethod.ConvertToZip(chkfilepath, zipname, zipname, GenericMethod.ZipFileType.Directory, true);
    }



    /// <summary>
    /// Zips a file or a folder into ZipName.zip in the parent directory of ExportedPath and returns
    /// that path. For example, ...\STPFILES\Files_NSEiT_5_stamp gives
    /// ...\STPFILES\Files_NSEiT_5_stamp.zip.
    /// </summary>
    public string ConvertToZip(string ExportedPath, string FileName, string ZipName, string IsDirectoryOrFile, bool DelActualFile)
    {

        ZipFile zp = new ZipFile();

        string dirpath = null;
        string ziponlyfilename = null;
        string zippedfilepath = null;

        System.IO.Path.GetFileName(FileName);
        dirpath = System.IO.Path.GetDirectoryName(ExportedPath);
        // This holds the extension of FileName. A folder name with no extension gives an empty
        // string, so it passes the check below.
        ziponlyfilename = System.IO.Path.GetExtension(FileName).ToString();


        // If the extension is exactly ".zip" or ".rar" (case-sensitive), nothing is zipped and
        // null is returned.
        if (ziponlyfilename != ".zip" && ziponlyfilename != ".rar")
        {
            zippedfilepath = dirpath + "\\" + ZipName + ".zip";
            // Only the exact text "File" adds a single file. Any other value adds the whole
            // directory under the folder name ZipName inside the archive.
            if (IsDirectoryOrFile.ToString() == "File")
            {
                zp.AddFile(ExportedPath, ZipName);
            }
            else
            {
                zp.AddDirectory(ExportedPath, ZipName);
            }
            zp.Save(zippedfilepath);
        }
        return zippedfilepath;
    }



    /// <summary>
    /// Marks each ticked contract note as exported: it sets the type code (F for "0", S for "2",
    /// otherwise N), the user id and the server time. The row is matched on note number, customer,
    /// settlement, financial year, segment and company.
    /// </summary>
    private void updatecontractnotes()
    {
        bool ischecked;
        Label lblcustomerid;
        Label lblContractNotes_Number;
        // The checkboxes read here are those posted with the Download click, which may differ from
        // the set ticked when Generate ran.
        foreach (GridViewRow grdrow in grdcontract.Rows)
        {
            ischecked = ((CheckBox)grdrow.FindControl("chkSelect")).Checked;
            lblcustomerid = (Label)grdrow.FindControl("lblcustomerid");
            lblContractNotes_Number = (Label)grdrow.FindControl("lblContractNotes_Number");
            if (ischecked)
            {
                oDBEngine.SetFieldValue("Trans_ContractNotes", "ContractNotes_StpType=case when '" + ddlType.SelectedItem.Value + "'='0' then 'F' when '" + ddlType.SelectedItem.Value + "'='2' then 'S' else 'N' END,ContractNotes_StpGeneratedBy='" + HttpContext.Current.Session["userid"] + "',ContractNotes_StpGenerateDateTime='" + oDBEngine.GetDate().ToString() + "'", " contractnotes_number='" + lblContractNotes_Number.Text.Trim() + "' and contractnotes_CUSTOMERID='" + lblcustomerid.Text.Trim() + "' and contractnotes_SETTLEMENTNUMBER='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and contractnotes_SETTLEMENTTYPE='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' AND contractnotes_FINYEAR='" + HttpContext.Current.Session["LastFinYear"] + "' and contractnotes_SEGMENTID='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  contractnotes_COMPANYID='" + Session["LastCompany"].ToString() + "'");
            }
        }
    }
    /// <summary>
    /// Needs an earlier Generate on this page, because only the file writers set
    /// ViewState["filespath"].
    /// </summary>
    protected void btndownload_Click(object sender, EventArgs e)
    {
        string path = this.ViewState["filespath"].ToString() + ".zip";
        System.IO.FileInfo file = new System.IO.FileInfo(path);

        // If the zip is missing, nothing is sent and no contract notes are marked.
        if (file.Exists)
        {
            // Notes are marked before the response is written, so the update happens even if the
            // transfer then fails.
            updatecontractnotes();
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment;filename=" + file.Name);
            Response.AddHeader("Content-Length", file.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(file.FullName);
            // End stops the page after the file, so no page markup is added to the download.
            Response.End();
        }
    }
}
