/*
 * Shows and edits the detail records of one product, picked by the "id" query value, in one of
 * several DevExpress grids chosen by the "Flag" query value: exchange listings, corporate actions,
 * daily statistics, issued capital or index members. Page_Load loads the product name, shows the
 * grid for the flag and binds it, and grid callbacks rebind the same grid again. Every read goes
 * through the "SP_EQTY_NEW" procedure with a module name and the parallel
 * InputName/InputType/InputValue arrays, so ClearArr must run before each call fills them. Grid
 * inserts and updates build SQL value or SET strings by hand, write them through DBEngine, cancel
 * the grid's own edit and rebind. SqlNumber turns any query or grid value that goes into SQL
 * unquoted into a plain number.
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

public partial class management_Exch_Product_Details : System.Web.UI.Page
{
    const string STR_Constant = "'";
    /// <summary>
    /// Parallel 20-slot arrays: slot i of the names, type codes and values together form one
    /// procedure parameter for SelectProcedureArr; the methods here fill at most slots 0 to 4.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    /// <summary>
    /// Numeric product id taken from the query string through SqlNumber, or "0" when the value is
    /// missing or empty; used as ProductID in every read and as the product column in every write.
    /// </summary>
    public string Id = string.Empty;
    public string Flag = string.Empty;
    /// <summary>
    /// These hold ready-made SQL fragments for the corporate-action handlers: date fields hold a
    /// quoted literal or the bare word null, and the dividend, ratio and remark fields hold raw
    /// text that is quoted or converted later.
    /// </summary>
    private string RecordDate;
    private string BCStart;
    private string BCEnd;
    private string ExDate;
    private string NDStart;
    private string NDEnd;
    private string DividendRate;
    private string DividendAmount;
    private string Ratio;
    private string Remarks;
    private string userid;
    private string CType;
    private string captionValue;
    /// <summary>
    /// One engine per page instance, built from the "DBConnectionDefault" app setting; every direct
    /// table read and write on this page goes through it.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    public string pageAccess = "";


    /// <summary>
    /// Runs only on the first GET: the full request URL, query string included, goes to the
    /// engine's page-access check, and postbacks and callbacks skip it.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            String Page = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(Page);
        }
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // With no "userid" in session the request is sent to the login page, and the true argument
        // ends the response there.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            Response.Redirect("~/Login.aspx", true);
        }
        DataTable productDt = new DataTable();         
        // The product name is read again on every request, callbacks included, and kept in
        // ViewState for the caption and the edit box below.
        productDt = oDBEngine.GetDataTable("Master_Products", "Products_Name", "Products_ID=" + SqlNumber(Request.QueryString["id"].ToString()));
        ViewState["ProductName"] = productDt.Rows[0][0].ToString();
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        // The chart button stays hidden unless BindGridDetails finds daily-statistics rows on this
        // same request.
        imgBtnCharts.Style["display"] = "none";
        if (Request.QueryString["Flag"].ToString() != null && Request.QueryString["Flag"].ToString() != "")
        {
            Flag = Request.QueryString["Flag"].ToString();
        }
        // Id is numeric or "0" after this block: for example "?id=42" gives "42", and "?id=4x"
        // gives "0" through SqlNumber.
        if (Request.QueryString["id"] != null)
        {
            if (Request.QueryString["id"].ToString() != "")
            {
                Id = SqlNumber(Request.QueryString["id"].ToString());
            }
            else
            {
                Id = "0";
            }
        }
        else
        {
            Id = "0";
        }
        // On the first load the Flag picks which grid is visible and bound: "Exc", "CA", "IC" and
        // "IxM" bind their grids at once, while "SR" only reveals the date filter table and waits
        // for btnShow.
        if (!IsPostBack)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "JS", "<script language='JavaScript'>Page_Load();</script>");
            imgBtnCharts.Style["display"] = "none";
            if (Request.QueryString["Flag"].ToString() == "SR")
            {
                tblShowDt.Style["display"] = "";
            }
            else
            {
                tblShowDt.Style["display"] = "none";
            }
            tdPN.InnerHtml = "<span style='font-size: 10pt; font-family: Arial'><B>Product Name:</B> " + HttpUtility.HtmlEncode(ViewState["ProductName"].ToString()) + "</span>";
            txtProductName.Text = ViewState["ProductName"].ToString();

            if (Request.QueryString["Flag"].ToString() == "Exc")
            {
                grdIssueCapitalDetails.Visible = false;
                
                grdIndexMember.Visible = false;
                grdDailyStatDetails.Visible = false;
                grdCropActionDetails.Visible = false;
                grdExchDetails.Visible = true;
                ExchDetails(Id);
            }
            if (Request.QueryString["Flag"].ToString() == "CA")
            {
                grdIssueCapitalDetails.Visible = false;
                
                grdIndexMember.Visible = false;
                grdDailyStatDetails.Visible = false;
                grdCropActionDetails.Visible = true;
                grdExchDetails.Visible = false;
                CropAction(Id);
            }
            if (Request.QueryString["Flag"].ToString() == "SR")
            {
                grdIssueCapitalDetails.Visible = false;
                
                grdIndexMember.Visible = false;
                grdDailyStatDetails.Visible = true;
                grdCropActionDetails.Visible = false;
                grdExchDetails.Visible = false;
            }
            if (Request.QueryString["Flag"].ToString() == "IC")
            {
                grdDailyStatDetails.Visible = false;
                grdCropActionDetails.Visible = false;
                grdExchDetails.Visible = false;
                grdIssueCapitalDetails.Visible = true;
                
                grdIndexMember.Visible = false;
                captionValue = "Capital";
                IssuedCapital(Id);
            }
            if (Request.QueryString["Flag"].ToString() == "IxM")
            {
                grdDailyStatDetails.Visible = false;
                grdCropActionDetails.Visible = false;
                grdExchDetails.Visible = false;
                grdIndexMember.Visible = true;
                grdIssueCapitalDetails.Visible = false;
                
                captionValue = "Index Member";
                IndexMember(Id);
            }
        }
        // DevExpress grid callbacks are postbacks, so the block above is skipped and the grid for
        // the flag is rebound here; any flag other than "Exc" or "CA" rebinds the daily-statistics
        // grid, with the dates posted at that moment.
        if (IsCallback == true)
        {
            if (Request.QueryString["Flag"].ToString() == "Exc")
            {
                ExchDetails(Id);
            }
            else if (Request.QueryString["Flag"].ToString() == "CA")
            {
                CropAction(Id);
            }
            else
            {
                BindGridDetails();
            }
        }
    }
    /// <summary>
    /// Binds grdIndexMember from module "SelIndexMember"; when the procedure returns no rows the
    /// grid is left unbound.
    /// </summary>
    public void IndexMember(string Id)
    {
        ClearArr();
        InputName[0] = "Module";
        InputName[1] = "ProductID";
        InputName[2] = "ExchSegmentID";

        InputType[0] = "V";
        InputType[1] = "I";
        InputType[2] = "I";

        InputValue[0] = "SelIndexMember";
        InputValue[1] = Id;
        // ExchSegmentID is not the session value itself: any non-empty "userlastsegment" sends
        // "1", and a missing or empty one sends "0"; the same rule repeats in the other reads
        // except CropAction.
        if (Session["userlastsegment"] != null)
        {
            if (Session["userlastsegment"].ToString() != "")
            {
                InputValue[2] = "1";
            }
            else
            {
                InputValue[2] = "0";
            }
        }
        else
        {
            InputValue[2] = "0";
        }


        DataTable dtExchDetails = SQLProcedures.SelectProcedureArr("SP_EQTY_NEW", InputName, InputType, InputValue);

        if (dtExchDetails.Rows.Count > 0)
        {
            grdIndexMember.DataSource = dtExchDetails;
            grdIndexMember.DataBind();
        }
    }
    /// <summary>
    /// Same call pattern as IndexMember with module "SelIssuedCapital", bound to
    /// grdIssueCapitalDetails only when rows come back.
    /// </summary>
    public void IssuedCapital(string Id)
    {
        ClearArr();
        InputName[0] = "Module";
        InputName[1] = "ProductID";
        InputName[2] = "ExchSegmentID";

        InputType[0] = "V";
        InputType[1] = "I";
        InputType[2] = "I";

        InputValue[0] = "SelIssuedCapital";
        InputValue[1] = Id;
        if (Session["userlastsegment"] != null)
        {
            if (Session["userlastsegment"].ToString() != "")
            {
                InputValue[2] = "1";
            }
            else
            {
                InputValue[2] = "0";
            }
        }
        else
        {
            InputValue[2] = "0";
        }


        DataTable dtExchDetails = SQLProcedures.SelectProcedureArr("SP_EQTY_NEW", InputName, InputType, InputValue);

        if (dtExchDetails.Rows.Count > 0)
        {
            grdIssueCapitalDetails.DataSource = dtExchDetails;
            grdIssueCapitalDetails.DataBind();
        }
    }
    /// <summary>
    /// Binds the corporate-action grid from module "SelCropAction"; unlike the other reads it sends
    /// the raw session "ExchangeSegmentID" as the segment value, so that session key has to be set
    /// before this runs.
    /// </summary>
    public void CropAction(string Id)
    {
        ClearArr();
        InputName[0] = "Module";
        InputName[1] = "ProductID";
        InputName[2] = "ExchSegmentID";

        InputType[0] = "V";
        InputType[1] = "I";
        InputType[2] = "I";

        InputValue[0] = "SelCropAction";
        InputValue[1] = Id;
        InputValue[2] = Session["ExchangeSegmentID"].ToString();

        DataTable dtExchDetails = SQLProcedures.SelectProcedureArr("SP_EQTY_NEW", InputName, InputType, InputValue);

        if (dtExchDetails.Rows.Count > 0)
        {
            grdCropActionDetails.DataSource = dtExchDetails;
            grdCropActionDetails.DataBind();
        }
    }
    /// <summary>
    /// Binds grdExchDetails from module "SelExchange"; the insert and update handlers call it too,
    /// so the grid is refreshed after every write.
    /// </summary>
    public void ExchDetails(string Id)
    {
        ClearArr();
        InputName[0] = "Module";
        InputName[1] = "ProductID";
        InputName[2] = "ExchSegmentID";

        InputType[0] = "V";
        InputType[1] = "I";
        InputType[2] = "I";

        InputValue[0] = "SelExchange";
        InputValue[1] = Id;
        if (Session["userlastsegment"] != null)
        {
            if (Session["userlastsegment"].ToString() != "")
            {
                InputValue[2] = "1";
            }
            else
            {
                InputValue[2] = "0";
            }
        }
        else
        {
            InputValue[2] = "0";
        }


        DataTable dtExchDetails = SQLProcedures.SelectProcedureArr("SP_EQTY_NEW", InputName, InputType, InputValue);

        if (dtExchDetails.Rows.Count > 0)
        {
            grdExchDetails.DataSource = dtExchDetails;
            grdExchDetails.DataBind();
        }
    }
    /// <summary>
    /// Clears the first 19 slots of each array so a three-parameter call made after BindGridDetails
    /// on the same request does not also send its FromDt and ToDt in slots 3 and 4.
    /// </summary>
    public void ClearArr()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    protected void btnShow_Click(object sender, EventArgs e)
    {
        BindGridDetails();
    }
    /// <summary>
    /// Loads daily statistics for the product between the two posted dates, passed as the text that
    /// was typed; both stay empty when the from-date control gives no value.
    /// </summary>
    public void BindGridDetails()
    {
        
        string FromDt = "";
        string ToDt = "";
        
        if (fromdate.Value != null)
        {
            FromDt = fromdate.Value.ToString();
            ToDt = ToDate.Value.ToString();
        }
        ClearArr();
        InputName[0] = "Module";
        InputName[1] = "ProductID";
        InputName[2] = "ExchSegmentID";
        InputName[3] = "FromDt";
        InputName[4] = "ToDt";

        InputType[0] = "V";
        InputType[1] = "I";
        InputType[2] = "I";
        InputType[3] = "V";
        InputType[4] = "V";

        InputValue[0] = "SelDailyStatistics";
        InputValue[1] = Id;
        if (Session["userlastsegment"] != null)
        {
            if (Session["userlastsegment"].ToString() != "")
            {
                InputValue[2] = "1";
            }
            else
            {
                InputValue[2] = "0";
            }
        }
        else
        {
            InputValue[2] = "0";
        }
        InputValue[3] = FromDt;
        InputValue[4] = ToDt;

        DataTable dtExchDetails = SQLProcedures.SelectProcedureArr("SP_EQTY_NEW", InputName, InputType, InputValue);

        // Only with rows is the chart button shown, and its client handler gets the id and both
        // date strings: for example Id "42" and dates "01/01/2020" and "31/01/2020" give
        // OnMoreInfoClick('42','01/01/2020','31/01/2020').
        if (dtExchDetails.Rows.Count > 0)
        {
            imgBtnCharts.Style["display"] = "";
            imgBtnCharts.Attributes.Add("OnClick", "OnMoreInfoClick('" + Id + "','" + FromDt + "','" + ToDt + "')");
            grdDailyStatDetails.DataSource = dtExchDetails;
            grdDailyStatDetails.DataBind();
        }
    }
    /// <summary>
    /// Builds one comma-separated VALUES list in the exact order of the twelve columns named in the
    /// insert below, so adding or moving a column means changing both in step.
    /// </summary>
    protected void grdExchDetails_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        string EmptyStr = "";
        // The grid's Exchange_ShortName value is stored as the numeric segment id; text that does
        // not parse as a number becomes 0.
        string exc = e.NewValues["Exchange_ShortName"].ToString();
        string values;
        values = Id;

        values = values + "," + SqlNumber(exc);
        // Text fields are quoted with embedded apostrophes doubled, so "AB'C" becomes 'AB''C';
        // missing text becomes an empty string, missing lots become 0, and missing date, group and
        // active values become SQL null.
        if (e.NewValues["Equity_TickerSymbol"] != null)
        {
            values = values + ",'" + e.NewValues["Equity_TickerSymbol"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",'" + EmptyStr + "'";
        }
        if (e.NewValues["Equity_Series"] != null)
        {
            values = values + ",'" + e.NewValues["Equity_Series"].ToString().Trim().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",'" + EmptyStr + "'";
        }
        if (e.NewValues["Equity_TradingLot"] != null)
        {
            values = values + "," + SqlNumber(e.NewValues["Equity_TradingLot"].ToString());
        }
        else
        {
            values = values + ",0";
        }
        if (e.NewValues["Equity_TradingUOM"] != null)
        {
            values = values + ",'" + e.NewValues["Equity_TradingUOM"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",'" + EmptyStr + "'";
        }
        if (e.NewValues["Equity_DeliveryLot"] != null)
        {
            values = values + ",'" + e.NewValues["Equity_DeliveryLot"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",'0'";
        }
        if (e.NewValues["Equity_DeliveryUOM"] != null)
        {
            values = values + ",'" + e.NewValues["Equity_DeliveryUOM"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",'" + EmptyStr + "'";
        }
        // Fixed value for Equity_QuoteCurrencyID, the ninth column in the list.
        values = values + ",1";
        if (e.NewValues["Equity_ListingDate"] != null)
        {
            values = values + ",'" + e.NewValues["Equity_ListingDate"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",null";
        }
        if (e.NewValues["Equity_Group"] != null)
        {
            values = values + ",'" + e.NewValues["Equity_Group"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",null";
        }
        // The grid's "active" value goes into the Equity_Stt column, the last one in the list.
        if (e.NewValues["active"] != null)
        {
            values = values + ",'" + e.NewValues["active"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",null";
        }
        oDBEngine.InsurtFieldValue("Master_Equity", "Equity_ProductID,Equity_ExchSegmentID,Equity_TickerSymbol,Equity_Series,Equity_TradingLot,Equity_TradingUOM,Equity_DeliveryLot,Equity_DeliveryUOM,Equity_QuoteCurrencyID,Equity_ListingDate,Equity_Group,Equity_Stt", values);
        // The row is already written by hand, so the grid's own insert is cancelled, the edit form
        // closed, and the grid rebound from the procedure.
        e.Cancel = true;
        grdExchDetails.CancelEdit();
        ExchDetails(Id);
    }
    /// <summary>
    /// Updates the Master_Equity row whose Equity_SeriesID is the grid row key, and also sets its
    /// product to the page Id and its segment to the numeric exchange value.
    /// </summary>
    protected void grdExchDetails_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        string exc = e.NewValues["Exchange_ShortName"].ToString();
        string serid = e.Keys["Equity_SeriesID"].ToString();
        string vStt = Convert.ToString(e.NewValues["active"]);
        string vStamp = Convert.ToString(e.NewValues["Equity_Stamp"]);

        string values = "Equity_ProductID=" + Id + ",Equity_ExchSegmentID=" + SqlNumber(exc);
        // STT and stamp are added only when given, so a null leaves the stored value as it is;
        // every other field below is set to null when not given, and TradingLot to 0.
        if (e.NewValues["active"] != null)
        {
            values = values + ",Equity_STT='" + vStt.Replace("'", "''") + "'";
        }
        if (e.NewValues["Equity_Stamp"] != null)
        {
            values = values + ",Equity_Stamp='" + vStamp.Replace("'", "''") + "'";
        }
        if (e.NewValues["Equity_TickerCode"] != null)
        {
            values = values + ",Equity_TickerCode='" + e.NewValues["Equity_TickerCode"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_TickerCode=null";
        }
        if (e.NewValues["Equity_TickerSymbol"] != null)
        {
            values = values + ",Equity_TickerSymbol='" + e.NewValues["Equity_TickerSymbol"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_TickerSymbol=null";
        }
        if (e.NewValues["Equity_Series"] != null)
        {
            values = values + ",Equity_Series='" + e.NewValues["Equity_Series"].ToString().Trim().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_Series=null";
        }
        if (e.NewValues["Equity_TradingLot"] != null)
        {
            values = values + ",Equity_TradingLot=" + SqlNumber(e.NewValues["Equity_TradingLot"].ToString());
        }
        else
        {
            values = values + ",Equity_TradingLot=0";
        }
        if (e.NewValues["Equity_TradingUOM"] != null)
        {
            values = values + ",Equity_TradingUOM='" + e.NewValues["Equity_TradingUOM"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_TradingUOM=null";
        }
        if (e.NewValues["Equity_DeliveryLot"] != null)
        {
            values = values + ",Equity_DeliveryLot='" + e.NewValues["Equity_DeliveryLot"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_DeliveryLot=null";
        }
        if (e.NewValues["Equity_DeliveryUOM"] != null)
        {
            values = values + ",Equity_DeliveryUOM='" + e.NewValues["Equity_DeliveryUOM"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_DeliveryUOM=null";
        }
        if (e.NewValues["Equity_ListingDate"] != null)
        {
            values = values + ",Equity_ListingDate='" + e.NewValues["Equity_ListingDate"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_ListingDate=null";
        }
        if (e.NewValues["Equity_Group"] != null)
        {
            values = values + ",Equity_Group='" + e.NewValues["Equity_Group"].ToString().Replace("'", "''") + "'";
        }
        else
        {
            values = values + ",Equity_Group=null";
        }
        oDBEngine.SetFieldValue("Master_Equity", values, " Equity_SeriesID=" + serid);
        // Cancelled after the manual update for the same reason as in the insert handler, then the
        // exchange grid is reloaded.
        e.Cancel = true;
        grdExchDetails.CancelEdit();
        ExchDetails(Id);
    }
    /// <summary>
    /// Inserts a corporate action for the product; the date fields become quoted literals or bare
    /// null so they can be placed unquoted in the VALUES list.
    /// </summary>
    protected void grdCropActionDetails_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        string values;
        if (e.NewValues["CorpAction_RecordDate"] != null)
        {
            RecordDate = "'" + e.NewValues["CorpAction_RecordDate"].ToString() + "'";
        }
        else
        {
            RecordDate = "null";
        }
        if (e.NewValues["CorpAction_BCStart"] != null)
        {
            BCStart = "'" + e.NewValues["CorpAction_BCStart"].ToString() + "'";
        }
        else
        {
            BCStart = "null";
        }
        if (e.NewValues["CorpAction_BCEnd"] != null)
        {
            BCEnd = "'" + e.NewValues["CorpAction_BCEnd"].ToString() + "'";
        }
        else
        {
            BCEnd = "null";
        }
        if (e.NewValues["CorpAction_ExDate"] != null)
        {
            ExDate = "'" + e.NewValues["CorpAction_ExDate"].ToString() + "'";
        }
        else
        {
            ExDate = "null";
        }
        if (e.NewValues["CorpAction_NDStart"] != null)
        {
            NDStart = "'" + e.NewValues["CorpAction_NDStart"].ToString() + "'";
        }
        else
        {
            NDStart = "null";
        }
        if (e.NewValues["CorpAction_NDEnd"] != null)
        {
            NDEnd = "'" + e.NewValues["CorpAction_NDEnd"].ToString() + "'";
        }
        else
        {
            NDEnd = "null";
        }
        // Missing rate, amount and ratio default to the text "0" and are later written as the
        // quoted string '0', not as a bare number.
        if (e.NewValues["CorpAction_DividendRate"] != null)
        {
            DividendRate = e.NewValues["CorpAction_DividendRate"].ToString();
        }
        else
        {
            DividendRate = "0";
        }

        if (e.NewValues["CorpAction_DividendAmount"] != null)
        {
            DividendAmount = e.NewValues["CorpAction_DividendAmount"].ToString();
        }
        else
        {
            DividendAmount = "0";
        }
        if (e.NewValues["CorpAction_Ratio"] != null)
        {
            Ratio = e.NewValues["CorpAction_Ratio"].ToString();
        }
        else
        {
            Ratio = "0";
        }
        if (e.NewValues["CorpAction_Remarks"] != null)
        {
            Remarks = e.NewValues["CorpAction_Remarks"].ToString();
        }
        else
        {
            Remarks = "";
        }
        // Column order is product, type, the six dates, rate, amount, ratio, remarks, creating
        // user and time; Convert.ToString turns a missing type into an empty string, and the
        // creating user is written unquoted from the session "userId".
        values = Id;
        // The creation time is the engine's GetDate result turned into text by ToString and
        // written inside quotes.
        values = values + ",'" + Convert.ToString(e.NewValues["CorpAction_Type"]).Replace("'", "''") + "'," + RecordDate + "," + BCStart + "," + BCEnd + "," + ExDate + "," + NDStart + "," + NDEnd + ",'" + DividendRate.Trim().Replace("'", "''") + "','" + DividendAmount.Trim().Replace("'", "''") + "','" + Ratio.Trim().Replace("'", "''") + "','" + Remarks.Trim().Replace("'", "''") + "'," + Session["userId"].ToString() + ",'" + oDBEngine.GetDate().ToString() + "'";
        oDBEngine.InsurtFieldValue("Trans_CorporateActions", " CorpAction_ProductSeriesID,CorpAction_Type,CorpAction_RecordDate,CorpAction_BCStart,CorpAction_BCEnd,CorpAction_ExDate,CorpAction_NDStart,CorpAction_NDEnd,CorpAction_DividendRate,CorpAction_DividendAmount,CorpAction_Ratio,CorpAction_Remarks, CorpAction_CreateUser, CorpAction_CreateDateTime", values);
        e.Cancel = true;
        grdCropActionDetails.CancelEdit();
        CropAction(Id);
    }
    /// <summary>
    /// Updates the corporate action keyed by the grid's CorpAction_ID with the same null and
    /// default rules as the insert, except that rate and amount go through SqlNumber and are
    /// written unquoted.
    /// </summary>
    protected void grdCropActionDetails_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        string vId = e.Keys["CorpAction_ID"].ToString();
        // These fields are page-level state shared with the insert handler, so they are set to
        // empty here before the branches below give each one its value.
        BCStart = "";
        BCEnd = "";
        ExDate = "";
        NDStart = "";
        NDEnd = "";
        DividendRate = "";
        DividendAmount = "";
        Ratio = "";
        Remarks = "";
        userid = "";
        CType = "";
        if (e.NewValues["CorpAction_RecordDate"] != null)
        {
            RecordDate = "'" + e.NewValues["CorpAction_RecordDate"].ToString() + "'";
        }
        else
        {
            RecordDate = "null";
        }
        if (e.NewValues["CorpAction_BCStart"] != null)
        {
            BCStart = "'" + e.NewValues["CorpAction_BCStart"].ToString() + "'";
        }
        else
        {
            BCStart = "null";
        }
        if (e.NewValues["CorpAction_BCEnd"] != null)
        {
            BCEnd = "'" + e.NewValues["CorpAction_BCEnd"].ToString() + "'";
        }
        else
        {
            BCEnd = "null";
        }
        if (e.NewValues["CorpAction_ExDate"] != null)
        {
            ExDate = "'" + e.NewValues["CorpAction_ExDate"].ToString() + "'";
        }
        else
        {
            ExDate = "null";
        }
        if (e.NewValues["CorpAction_NDStart"] != null)
        {
            NDStart = "'" + e.NewValues["CorpAction_NDStart"].ToString() + "'";
        }
        else
        {
            NDStart = "null";
        }
        if (e.NewValues["CorpAction_NDEnd"] != null)
        {
            NDEnd = "'" + e.NewValues["CorpAction_NDEnd"].ToString() + "'";
        }
        else
        {
            NDEnd = "null";
        }
        if (e.NewValues["CorpAction_DividendRate"] != null)
        {
            DividendRate = e.NewValues["CorpAction_DividendRate"].ToString();
        }
        else
        {
            DividendRate = "0";
        }
        if (e.NewValues["CorpAction_Ratio"] != null)
        {
            Ratio = e.NewValues["CorpAction_Ratio"].ToString();
        }
        else
        {
            Ratio = "0";
        }
        if (e.NewValues["CorpAction_DividendAmount"] != null)
        {
            DividendAmount = e.NewValues["CorpAction_DividendAmount"].ToString();
        }
        else
        {
            DividendAmount = "0";
        }
        if (e.NewValues["CorpAction_Remarks"] != null)
        {
            Remarks = e.NewValues["CorpAction_Remarks"].ToString();
        }
        else
        {
            Remarks = "";
        }
        // A missing session user leaves userid empty, and it is written unquoted into
        // CorpAction_ModifyUser.
        if (Session["userId"] != null)
        {
            userid = Session["userId"].ToString().Trim();
        }
        else
        {
            userid = "";
        }
        if (e.NewValues["CorpAction_Type"] != null)
        {
            CType = e.NewValues["CorpAction_Type"].ToString().Trim();
        }
        else
        {
            CType = "";
        }
        // Rate and amount become bare numbers here: for example a rate of " 12.5 " is written as
        // 12.5, and "1,000" fails invariant parsing and is written as 0.
        string values = "CorpAction_Type='" + CType.Trim().Replace("'", "''") + "',CorpAction_RecordDate=" + RecordDate + ",CorpAction_BCStart=" + BCStart + ",CorpAction_BCEnd=" + BCEnd + ",CorpAction_ExDate=" + ExDate + ",CorpAction_NDStart=" + NDStart + ",CorpAction_NDEnd=" + NDEnd + ",CorpAction_DividendRate=" + SqlNumber(DividendRate.Trim()) + ",CorpAction_DividendAmount=" + SqlNumber(DividendAmount.Trim()) + ",CorpAction_Ratio='" + Ratio.Trim().Replace("'", "''") + "',CorpAction_Remarks='" + Remarks.Trim().Replace("'", "''") + "',CorpAction_ModifyUser=" + userid + ",CorpAction_ModifyDateTime='" + oDBEngine.GetDate().ToString() + "'";
        oDBEngine.SetFieldValue("Trans_CorporateActions", values, "CorpAction_ID=" + vId);
        e.Cancel = true;
        grdCropActionDetails.CancelEdit();
        CropAction(Id);
    }
    /// <summary>
    /// Hides the product-name edit row without saving anything.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        tr_PN.Visible = false;
    }
    /// <summary>
    /// Renames the product named by the query id; apostrophes are removed rather than doubled, so
    /// "O'Neil" is stored as "ONeil".
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        oDBEngine.SetFieldValue("Master_Products", "Products_Name='" + txtProductName.Text.Replace("'", "") + "'", "Products_ID=" + SqlNumber(Request.QueryString["id"].ToString()));
        // The caption shows the HTML-encoded text as typed, apostrophes included, and the edit row
        // is then hidden.
        tdPN.InnerHtml = "<span style='font-size: 10pt; font-family: Arial'><B>Product Name:</B> " + HttpUtility.HtmlEncode(txtProductName.Text) + "</span>";
        tr_PN.Visible = false;
    }
    /// <summary>
    /// Lets a value into SQL unquoted only if it parses as a decimal under the invariant culture
    /// with NumberStyles.Float, which accepts a sign, a point and an exponent but no thousands
    /// separator; the trimmed input comes back as it is, otherwise "0". Examples: " 7 " gives "7",
    /// "-3.5" gives "-3.5", "1e3" gives "1e3", and null, "abc" or "1,000" give "0".
    /// </summary>
    private static string SqlNumber(string value)
    {
        decimal number;
        if (value != null && decimal.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
        {
            return value.Trim();
        }
        return "0";
    }
}
