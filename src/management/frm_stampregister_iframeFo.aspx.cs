/*
 * Shows a stamp duty register for one date, segment and company, read through SqlDataSource
 * controls whose SQL and parameters are rebuilt on every request. On the first request the page
 * URL is passed to an access check and the date picker is set to the server date. A request with
 * no userid in session is sent to the login page. bind() chooses the SQL from the type combo: an
 * exchange or provisional summary grid with a per-customer detail grid, or else a comparison of
 * exchange and provisional net stamp per customer. The detail grid finds its customer through the
 * master row key, which it keeps in Session["KeyVal"]. Client callbacks can show each grid's
 * filter row or clear its filter.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DataAccessLayer;
using BusinessLogicLayer;
using System.Data.SqlClient;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxPopupControl;
using DevExpress.Web.ASPxCallback;
using DevExpress.Web.ASPxHiddenField;
using DevExpress.XtraPrinting;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView.Export;
public partial class management_frm_stampregister_iframeFo : System.Web.UI.Page
{
    #region Declaration
    /// <summary>
    /// Built from the DBConnectionDefault app setting. It serves the access check and the server
    /// date.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Supplies the date edit format and the signed amount text used in grid summaries.
    /// </summary>
    Converter oconverter = new Converter();
    #endregion
   
    
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string url = HttpContext.Current.Request.Url.ToString();
            // Receives the full request URL, query string included, and runs on the first request
            // only.
            oDBEngine.Call_CheckPageaccessebility(url);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Response.Redirect with endResponse true ends the request, so none of the code below runs
        // for a session without a userid.
        if (HttpContext.Current.Session["userid"] == null)
        {

            ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            Response.Redirect("~/Login.aspx", true);
        }
        if (!IsPostBack)
        {
            ClientScript.RegisterStartupScript(GetType(), "height", "<script language='javascript'>height();</script>");
            
            // Must run before BindGrid on the first request, because SetStampParameters reads
            // cmbDate.Value for the @StampDate parameter.
            date();
          
            ClientScript.RegisterStartupScript(GetType(), "height", "<script language='javascript'>height();</script>");
            ScriptManager.RegisterStartupScript(this, GetType(), "alert", "nodisplay();", true);
        }
       
        // Runs on every request, callbacks included, so the data sources have their SQL and
        // parameters before any grid asks for data.
        BindGrid();

    }
   
   
    private void date()
    {
        
            cmbDate.EditFormatString = oconverter.GetDateFormat("Date");
            // GetDateTimeFormats lists the server date in the current culture's standard patterns.
            // The third entry is parsed back into a DateTime for the picker.
            string[] datevalue = oDBEngine.GetDate().GetDateTimeFormats();
            cmbDate.Value = Convert.ToDateTime(datevalue[2]);
            
            
     }
        
     
    
    protected void StampDetailRegisterGrid_DataSelect(object sender, EventArgs e)
    {
        Session["KeyVal"] = (sender as ASPxGridView).GetMasterRowKeyValue();
        bind();
    }
   
    /// <summary>
    /// Binds only StampRegisterGrid. StampRegister gets its data in its own callback.
    /// </summary>
    protected void BindGrid()
    {


        bind();
       
        StampRegisterGrid.DataBind();

    }
    /// <summary>
    /// The grid is rebound before the parameter is read. "s" turns on the filter row, "All" empties
    /// the filter expression, and any other value only rebinds.
    /// </summary>
    protected void StampRegisterGrid_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        bind();
        StampRegisterGrid.DataBind();


        if (e.Parameters == "s")
        {
            StampRegisterGrid.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {

            StampRegisterGrid.FilterExpression = string.Empty;
        }
    }
    protected void StampRegisterGrid_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {
        // Client script sees this as the grid property cpHeight. The comparison grid sends
        // cpHeight1 instead.
        e.Properties["cpHeight"] = "a";
    }
    protected void StampRegisterGrid_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Convert.ToDecimal turns a null summary value into 0, so an empty grid shows "Total" with
        // a zero amount.
        e.Text = "Total   " + oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal(e.Value));
    }

    /// <summary>
    /// SelectedItem.Text is read without a null check. "Exchange" and "Provisional" return early,
    /// so StampDataSource is set up only in the third case, and Chkdiff matters only there.
    /// </summary>
    private void bind()
    {
        if (cmbtype.SelectedItem.Text == "Exchange")
        {
            SetStampParameters(StampRegisterDataSource);
            // The name joins first, middle and last names, with ISNULL turning a missing part into
            // empty text. The left join keeps summaries that have no contact row. Rows with zero
            // total stamp are dropped, and amounts are cast to two decimals.
            StampRegisterDataSource.SelectCommand = "select name,StampSummary_ID,StampSummary_CustomerUcc,cast(StampSummary_TotalStamp as decimal(18,2))as StampSummary_TotalStamp, cast(StampSummary_RoundOffAmount as decimal(18,2))as StampSummary_RoundOffAmount ,cast(StampSummary_NetStamp as decimal(18,2))as StampSummary_NetStamp from Trans_StampSummary as a left outer join(select ISNULL(cnt_firstName, '') + ' ' + ISNULL(cnt_middleName, '')   + ' ' + ISNULL(cnt_lastName, '') as name,cnt_InternalID from tbl_master_contact)as d on d.cnt_InternalID=a.StampSummary_CustomerID where StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000' and StampSummary_SegmentID=@SegmentID and StampSummary_CompanyID=@CompanyID and StampSummary_Type='Exch' order by name";
            SetStampParameters(DataSourcedetailStampGrid);
            // Added after SetStampParameters, because that method clears the collection first. A
            // missing session key becomes an empty string.
            DataSourcedetailStampGrid.SelectParameters.Add("KeyVal", Convert.ToString(Session["KeyVal"]));
            // The label joins symbol, series, strike price and expiry date. The strike is blank
            // when it is zero, and money style 1 adds thousands separators. Style 6 writes the
            // expiry as dd mon yy. Each amount column is blank when it is zero. The customer comes
            // from the summary row @KeyVal of the same type.
            DataSourcedetailStampGrid.SelectCommand = "SELECT Stamp_SecuritySymbol+' '+Stamp_SecuritySeries+' '+(case when Stamp_StrikePrice=0.0000 then '' else convert( varchar,cast(Stamp_StrikePrice as money),1)end )+' '+convert(varchar(9),Stamp_ExpiryDate,6) as Stamp_SecuritySymbol,(case when Stamp_FutureSaleValue=0.0000 then '' else convert(varchar,cast(Stamp_FutureSaleValue as money),1)end)as Stamp_FutureSaleValue,(case when Stamp_FutureStamp=0.0000 then '' else convert(varchar,cast(Stamp_FutureStamp as money),1)end)as Stamp_FutureStamp,(case when Stamp_OptionSaleValue=0.0000 then '' else convert(varchar,cast(Stamp_OptionSaleValue as money),1)end )as Stamp_OptionSaleValue,(case when Stamp_OptionStamp=0.0000 then '' else convert(varchar,cast(Stamp_OptionStamp  as money),1)end )as Stamp_OptionStamp,(case when Stamp_DeliveryBuyValue=0.0000 then '' else convert(varchar,cast(Stamp_DeliveryBuyValue as money),1) end)as Stamp_DeliveryBuyValue,(case when Stamp_DeliveryBuyStamp=0.0000 then '' else convert(varchar,cast(Stamp_DeliveryBuyStamp as money),1)end )as Stamp_DeliveryBuyStamp,(case when Stamp_DifferenceSaleValue=0.0000 then '' else convert(varchar,cast(Stamp_DifferenceSaleValue as money),1) end)as Stamp_DifferenceSaleValue,(case when Stamp_DifferenceStamp=0.0000 then '' else convert(varchar,cast(Stamp_DifferenceStamp as money),1)end )as Stamp_DifferenceStamp,(case when Stamp_TotalStamp=0.0000 then '' else convert(varchar,cast(Stamp_TotalStamp as money ),1)end )as Stamp_TotalStamp FROM [Trans_Stamp] Where Stamp_CustomerID =(select StampSummary_CustomerID from Trans_StampSummary where StampSummary_ID=@KeyVal and  StampSummary_Type='Exch')and Stamp_StampDate=@StampDate and Stamp_CompanyID=@CompanyID and Stamp_TotalStamp!='0.0000' and Stamp_SegmentID=@SegmentID and Stamp_Type='Exch'";
            return;
        }
        if (cmbtype.SelectedItem.Text == "Provisional")
        {
            SetStampParameters(StampRegisterDataSource);
            // Same query as the Exchange case, filtered on type 'Prov'.
            StampRegisterDataSource.SelectCommand = "select name,StampSummary_ID,StampSummary_CustomerUcc,cast(StampSummary_TotalStamp as decimal(18,2))as StampSummary_TotalStamp, cast(StampSummary_RoundOffAmount as decimal(18,2))as StampSummary_RoundOffAmount ,cast(StampSummary_NetStamp as decimal(18,2))as StampSummary_NetStamp from Trans_StampSummary as a left outer join(select ISNULL(cnt_firstName, '') + ' ' + ISNULL(cnt_middleName, '')   + ' ' + ISNULL(cnt_lastName, '') as name,cnt_InternalID from tbl_master_contact)as d on d.cnt_InternalID=a.StampSummary_CustomerID where StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000' and StampSummary_SegmentID=@SegmentID and StampSummary_CompanyID=@CompanyID and StampSummary_Type='Prov' order by name";
            SetStampParameters(DataSourcedetailStampGrid);
            DataSourcedetailStampGrid.SelectParameters.Add("KeyVal", Convert.ToString(Session["KeyVal"]));
            // Same as the Exchange detail, with 'Prov' used both for resolving the summary row and
            // for filtering the stamp rows.
            DataSourcedetailStampGrid.SelectCommand = "SELECT Stamp_SecuritySymbol+' '+Stamp_SecuritySeries+' '+(case when Stamp_StrikePrice=0.0000 then '' else convert( varchar,cast(Stamp_StrikePrice as money),1)end )+' '+convert(varchar(9),Stamp_ExpiryDate,6) as Stamp_SecuritySymbol,(case when Stamp_FutureSaleValue=0.0000 then '' else convert(varchar,cast(Stamp_FutureSaleValue as money),1)end)as Stamp_FutureSaleValue,(case when Stamp_FutureStamp=0.0000 then '' else convert(varchar,cast(Stamp_FutureStamp as money),1)end)as Stamp_FutureStamp,(case when Stamp_OptionSaleValue=0.0000 then '' else convert(varchar,cast(Stamp_OptionSaleValue as money),1)end )as Stamp_OptionSaleValue,(case when Stamp_OptionStamp=0.0000 then '' else convert(varchar,cast(Stamp_OptionStamp  as money),1)end )as Stamp_OptionStamp,(case when Stamp_DeliveryBuyValue=0.0000 then '' else convert(varchar,cast(Stamp_DeliveryBuyValue as money),1) end)as Stamp_DeliveryBuyValue,(case when Stamp_DeliveryBuyStamp=0.0000 then '' else convert(varchar,cast(Stamp_DeliveryBuyStamp as money),1)end )as Stamp_DeliveryBuyStamp,(case when Stamp_DifferenceSaleValue=0.0000 then '' else convert(varchar,cast(Stamp_DifferenceSaleValue as money),1) end)as Stamp_DifferenceSaleValue,(case when Stamp_DifferenceStamp=0.0000 then '' else convert(varchar,cast(Stamp_DifferenceStamp as money),1)end )as Stamp_DifferenceStamp,(case when Stamp_TotalStamp=0.0000 then '' else convert(varchar,cast(Stamp_TotalStamp as money ),1)end )as Stamp_TotalStamp FROM [Trans_Stamp] Where Stamp_CustomerID =(select StampSummary_CustomerID from Trans_StampSummary where StampSummary_ID=@KeyVal and  StampSummary_Type='Prov')and Stamp_StampDate=@StampDate and Stamp_CompanyID=@CompanyID and Stamp_TotalStamp!='0.0000' and Stamp_SegmentID=@SegmentID and Stamp_Type='Prov'";
            return;

        }
        // When checked, only customers whose exchange and provisional totals differ are listed
        // (Diffr<>0.0).
        if (Chkdiff.Checked)
        {
            SetStampParameters(StampDataSource);
            // Net stamp is summed per customer and contract number for 'Prov' (tb) and for 'Exch'
            // (tb1). A full outer join on the customer keeps customers that have only one type, a
            // missing side counts as 0.0, and provclient falls back to exchclient. Example:
            // exchange 12.50 and no provisional gives Diffr 12.50. The outer join back to the
            // summary and contact tables adds the name and UCC and applies CompanyID, and DISTINCT
            // folds the repeated summary rows.
            StampDataSource.SelectCommand = "select distinct (ISNULL(cnt_firstName, '') + ' ' + ISNULL(cnt_middleName, '')   + ' ' + ISNULL(cnt_lastName, '')) as Name,StampSummary_CustomerUcc as UCC,exchtotalStamp as ExchStamp,provtotalStamp as ProvStamp,  Diffr,provclient from(select  (isnull(exchtotalStamp,0.0)-isnull(provtotalStamp,0.0)) as Diffr,case when exchtotalStamp is null then 0.0 else exchtotalStamp end  as exchtotalStamp,case when provtotalStamp  is null then 0.0 else provtotalStamp end  as provtotalStamp,case when provclient is null then  exchclient else provclient end as provclient from(select StampSummary_CustomerID as provclient,sum(isnull(StampSummary_NetStamp,0.0)) as provtotalStamp from Trans_StampSummary,tbl_master_contact where StampSummary_CustomerID=cnt_InternalID and StampSummary_CustomerID=cnt_internalid and StampSummary_Type='Prov' and StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000' and StampSummary_SegmentID=@SegmentID group by StampSummary_CustomerID,StampSummary_CntrNo) as tb full outer join (select StampSummary_CustomerID as exchclient,sum(isnull(StampSummary_NetStamp,0.0)) as exchtotalStamp from Trans_StampSummary,tbl_master_contact where StampSummary_CustomerID=cnt_internalid  and StampSummary_Type='Exch' and StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000' and StampSummary_SegmentID=@SegmentID group by StampSummary_CustomerID,StampSummary_CntrNo) as tb1 on(provclient=exchclient)) as tab, Trans_StampSummary,tbl_master_contact where StampSummary_CustomerID=provclient and StampSummary_CustomerID=cnt_internalid and StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000'and StampSummary_SegmentID=@SegmentID and StampSummary_CompanyID=@CompanyID and Diffr<>0.0";
                            
        }
        else
        {
            SetStampParameters(StampDataSource);
            // Same comparison without the Diffr filter, so customers whose two totals match are
            // listed as well.
            StampDataSource.SelectCommand = "select distinct (ISNULL(cnt_firstName, '') + ' ' + ISNULL(cnt_middleName, '')   + ' ' + ISNULL(cnt_lastName, '')) as Name,StampSummary_CustomerUcc as UCC,exchtotalStamp as ExchStamp,provtotalStamp as ProvStamp,  Diffr,provclient from(select (isnull(exchtotalStamp,0.0)-isnull(provtotalStamp,0.0)) as Diffr,case when exchtotalStamp is null then 0.0 else exchtotalStamp end  as exchtotalStamp,case when provtotalStamp  is null then 0.0 else provtotalStamp end  as provtotalStamp,case when provclient is null then  exchclient else provclient end as provclient from(select StampSummary_CustomerID as provclient,sum(isnull(StampSummary_NetStamp,0.0)) as provtotalStamp from Trans_StampSummary,tbl_master_contact where StampSummary_CustomerID=cnt_InternalID and StampSummary_CustomerID=cnt_internalid and StampSummary_Type='Prov' and StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000' and StampSummary_SegmentID=@SegmentID group by StampSummary_CustomerID,StampSummary_CntrNo) as tb full outer join (select StampSummary_CustomerID as exchclient,sum(isnull(StampSummary_NetStamp,0.0)) as exchtotalStamp from Trans_StampSummary,tbl_master_contact where StampSummary_CustomerID=cnt_internalid  and StampSummary_Type='Exch' and StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000' and StampSummary_SegmentID=@SegmentID group by StampSummary_CustomerID,StampSummary_CntrNo) as tb1 on(provclient=exchclient)) as tab, Trans_StampSummary,tbl_master_contact where StampSummary_CustomerID=provclient  and StampSummary_CustomerID=cnt_internalid and StampSummary_StampDate=@StampDate and StampSummary_TotalStamp!='0.0000'and StampSummary_SegmentID=@SegmentID and StampSummary_CompanyID=@CompanyID";

        }

    }
    /// <summary>
    /// The collection is cleared first because bind() can run more than once in a request, on load
    /// and again in a callback. A missing usersegid or LastCompany session value throws
    /// NullReferenceException. The date goes in as text in the current culture.
    /// </summary>
    private void SetStampParameters(SqlDataSource source)
    {
        source.SelectParameters.Clear();
        source.SelectParameters.Add("StampDate", Convert.ToString(cmbDate.Value));
        source.SelectParameters.Add("SegmentID", HttpContext.Current.Session["usersegid"].ToString().Trim());
        source.SelectParameters.Add("CompanyID", Session["LastCompany"].ToString());
    }
    protected void StampRegister_SummaryDisplayText(object sender, ASPxGridViewSummaryDisplayTextEventArgs e)
    {
        // Comparison grid summaries get only a two-space prefix, without the "Total" label.
        e.Text = "  " + oconverter.getFormattedvaluewithoriginalsign(Convert.ToDecimal(e.Value));
    }

    /// <summary>
    /// Unlike StampRegisterGrid's callback, the filter settings change here before DataBind, so the
    /// new filter applies in the same callback.
    /// </summary>
    protected void StampRegister_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        bind();
        if (e.Parameters == "s")
        {
            StampRegister.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {

            StampRegister.FilterExpression = string.Empty;
        }

        StampRegister.DataBind();
    }
    protected void StampRegister_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {
        e.Properties["cpHeight1"] = "b";
    }
}
