/*
 * Maintains one DP charge header row in Config_DPChargeMain and lists its detail rows, with their
 * charge names, in a DevExpress grid bound to DPChargeDetailDataSource. On the first request
 * Page_Load resolves strID from the raw URL, the id query value or Session["KeyVal_InternalID"].
 * It then calls ShowForm, which either seeds defaults for an id containing "ADD" or copies the
 * stored header into the controls; on every request Page_Load also splits strID to choose how the
 * grid query is filtered. btnSave_Click relies on Session["KeyVal"] and the customerid and segid
 * hidden fields that ShowForm leaves behind. A "charge" query value sends the form to
 * DPChargeMainInsertdetail, a nonzero KeyVal logs and then updates the existing row, and otherwise
 * DPChargeMainInsert creates a new header; the grid callback re-filters the grid by the header
 * that owns a chosen detail row.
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
using DevExpress.Web.ASPxGridView;
using System.Data.SqlClient;

public partial class management_DPChargeMain : System.Web.UI.Page
{
    /// <summary>
    /// Set from the id query value in ShowForm and left at its default 0 when id is absent; a zero
    /// here makes ShowForm read the 25-column list instead of the 26-column one. The page object is
    /// rebuilt for each request, so the value exists only during a request that ran ShowForm.
    /// </summary>
    int ID;
    /// <summary>
    /// Every lookup, log copy and update in this page goes through this instance, built from the
    /// DBConnectionDefault app setting; the two stored-procedure calls in btnSave_Click open their
    /// own SqlConnection from the same setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    Converter objConverter = new Converter();
    /// <summary>
    /// Kept in ViewState because Page_Load assigns it only on the first request yet splits it on
    /// every request, postbacks and grid callbacks included; without it a postback would have
    /// nothing to split.
    /// </summary>
    string strID { get { return (string)ViewState["strID"]; } set { ViewState["strID"] = value; } }
    /// <summary>
    /// DP code used by the grid query when strID contains '@'; taken from the SegID query value up
    /// to its first '@'.
    /// </summary>
    string onlyseg;
    /// <summary>
    /// ar1 to ar8 hold pieces of the id counted from its end: ar1 is the last piece, ar2 the one
    /// before it, and so on, so a name points at the same position from the end whatever the piece
    /// count.
    /// </summary>
    string ar5;
    string ar4;
    string ar3;
    string ar2;
    string ar1;
    string dpid;
    string ar6;
    string ar7;
    string ar8;
    string ar9;
    /// <summary>
    /// Account or group code read from the stored header; ShowForm picks the lookup table from its
    /// first character.
    /// </summary>
    string dpacgrp;
    string[,] accgrp;
    /// <summary>
    /// Group code used by the grid query when strID contains '@'; the text between the first '@'
    /// and the next '&amp;'.
    /// </summary>
    string benacgrpid;
    string createdate;
    string createuser;
    string lastmodifyuser;
    string modifydate;
    string accopeningcharge;
    string doccharges;
    string ibic;
    string annualmintchrg;
    string delaychrate;
    string paymentday;
    string billingday;
    string securityamt;
    string maxbillam;
    string minbillamt;
    /// <summary>
    /// Header id used to filter the detail grid: "0" in the drill-down branches, the id query value
    /// otherwise.
    /// </summary>
    string strval;
    string KraCharges;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the first request resolves strID and fills the form; postbacks keep strID from
        // ViewState and the controls from the posted form, so calling ShowForm again would replace
        // what the user typed.
        if (!IsPostBack)
        {
            Dateedit.EditFormatString = objConverter.GetDateFormat("Date");
            strID = null;
            // An ampersand anywhere in the raw URL means more than one query value, so the id is
            // cut from the raw text by hand instead of being read from QueryString.
            if (Request.RawUrl.Contains("&"))
                {
                strID = Request.RawUrl;
                // strID keeps everything after the first '=', later query values included:
                // "DPChargeMain.aspx?id=ADD/G01/NSDL/IN300&charge=1" gives
                // "ADD/G01/NSDL/IN300&charge=1". The replacements turn "%20", "%2f" and "+" into
                // spaces and "A/c" into "Ac", which removes that slash so it does not add an extra
                // piece when strID is split on '/'.
                strID = strID.Substring(strID.IndexOf("=")+1);
                strID = strID.Replace("%20", " ");
                strID = strID.Replace("%2f", " ");
                strID = strID.Replace("+", " ");
                strID = strID.Replace("A/c", "Ac");
                }
            else if(Request.QueryString["id"].ToString()!="")
            {
                    // The id is also kept in the session so that a later request whose id is empty
                    // can fall back to it in the else branch; hdngroupid carries it to the client.
                    Session["KeyVal_InternalID"]=Request.QueryString["id"].ToString();
                    strID = Request.QueryString["id"].ToString();
                    hdngroupid.Value = Request.QueryString["id"].ToString();

            }
            else
            {
                // Reached when the id value is present but empty: strID falls back to the id an
                // earlier request stored in the session, while hdngroupid receives the empty id.
                strID = Session["KeyVal_InternalID"].ToString(); 
                    hdngroupid.Value = Request.QueryString["id"].ToString();

            }
            // ShowForm reads the query string itself rather than strID, and sets the ar fields,
            // KeyVal and the hidden fields that the rest of this request and btnSave_Click use.
            ShowForm();
        }
        
        // One piece means a plain header id; more than one means a slash-separated drill-down key.
        string[] Splitedval = strID.Split('/');
        string[,] dppopulate;

        if (Splitedval.Length > 1)// added for drill down
        {
            // Four pieces: ar4 is the first and ar1 the last, so "ADD/G01/NSDL/IN300" gives ar4
            // "ADD", ar3 "G01", ar2 "NSDL" and ar1 "IN300".
            if (Splitedval.Length == 4)
            {
                ar4 = Splitedval[Splitedval.Length - 4];
                ar3 = Splitedval[Splitedval.Length - 3];
                ar2 = Splitedval[Splitedval.Length - 2];
                ar1 = Splitedval[Splitedval.Length - 1];
                strval = "0";                
            }
            else if (Splitedval.Length == 5)//added for drilldoen depository
            {
                // Five pieces: the second piece (ar4) goes to customerid and the last (ar1) to
                // segid, the hidden fields btnSave_Click sends when inserting a new header.
                ar5 = Splitedval[Splitedval.Length - 5];
                ar4 = Splitedval[Splitedval.Length - 4];
                ar3 = Splitedval[Splitedval.Length - 3];
                ar2 = Splitedval[Splitedval.Length - 2];
                ar1 = Splitedval[Splitedval.Length - 1];
                strval = "0";
                customerid.Value = ar4;
                segid.Value = ar1;          
            }
            else
            {
                // Any other count above one takes the last eight pieces, ar8 being the eighth from
                // the end.
                ar8 = Splitedval[Splitedval.Length - 8];
                ar7 = Splitedval[Splitedval.Length - 7];
                ar6 = Splitedval[Splitedval.Length - 6];
                ar5 = Splitedval[Splitedval.Length - 5];
                ar4 = Splitedval[Splitedval.Length - 4];
                ar3 = Splitedval[Splitedval.Length - 3];
                ar2 = Splitedval[Splitedval.Length - 2];
                ar1 = Splitedval[Splitedval.Length - 1];
                strval = "0";
            }
            dppopulate = oDBEngine.GetFieldValue("Config_DPChargeMain" ,"DPChargeMain_ID",  "DPChargeMain_BenAcGrpID=@BenAcGrpID and DPChargeMain_DPID=@DPID",1, new SqlParameter("@BenAcGrpID", ar4), new SqlParameter("@DPID", ar1));
            if (dppopulate[0, 0] != "n")
            {
            }
            
        }
        else
        {
            strval = Splitedval[0];
            // The single-piece case filters by the header id taken straight from the id query
            // value and keeps it in hddnmainbid for the client.
            strval = Request.QueryString["id"].ToString();
            hddnmainbid.Value = strval;
            // With '@' present, strID "7@G01&SegID=IN300@G01" and a SegID value of "IN300@G01"
            // give benacgrpid "G01" and onlyseg "IN300"; both then feed the group-and-DP query
            // below.
            if (strID.Contains("@"))
            {
                onlyseg = strID.Split('@')[1];
                benacgrpid = onlyseg.Split('&')[0];
                onlyseg = Request.QueryString["SegID"].ToString();
                onlyseg = onlyseg.Split('@')[0];
            }
            if (strID.Contains("@"))
            {
                // Each per-code becomes a label (1 Unit, 2 ISIN, 3 Instruction, 4 Certificate, 5
                // Day, 7 100 Units, any other value Month); a zero amount shows a blank amount and
                // a blank label, other amounts are cast to varchar, and Master_DPCharge supplies
                // the charge name. This variant lists the detail rows of the first header found
                // for the group and DP.
                DPChargeDetailDataSource.SelectCommand = "select DPChargeDetail_ID,case when DPChargeDetail_MaxAmount =0.00 then ''"
            + "else case when DPChargeDetail_MaxAmountPer=1 then 'Unit' when DPChargeDetail_MaxAmountPer=2 then 'ISIN' when DPChargeDetail_MaxAmountPer=3 then 'Instruction' "
            + "when  DPChargeDetail_MaxAmountPer=4 then 'Certificate' when DPChargeDetail_MaxAmountPer=5 then 'Day' when  DPChargeDetail_MaxAmountPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_MaxAmountPer,"
            + "case when DPChargeDetail_MinAmount=0.00 then '' else case when DPChargeDetail_MinAmountPer=1 then 'Unit' when DPChargeDetail_MinAmountPer=2 then 'ISIN' when DPChargeDetail_MinAmountPer=3 then 'Instruction' "
            + "when  DPChargeDetail_MinAmountPer=4 then 'Certificate' when DPChargeDetail_MinAmountPer=5 then 'Day' when  DPChargeDetail_MinAmountPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_MinAmountPer,"
            + "case when DPChargeDetail_Rate=0.000000 then '' else case when DPChargeDetail_RatePer=1 then 'Unit' when DPChargeDetail_RatePer=2 then 'ISIN' when DPChargeDetail_RatePer=3 then 'Instruction' "
            + "when  DPChargeDetail_RatePer=4 then 'Certificate' when DPChargeDetail_RatePer=5 then 'Day' when  DPChargeDetail_RatePer=7 then '100 Units' else 'Month' end end as DPChargeDetail_RatePer,"
            + "case when DPChargeDetail_FixedAmount=0.00 then '' else case when DPChargeDetail_FAPer=1 then 'Unit' when DPChargeDetail_FAPer=2 then 'ISIN' when DPChargeDetail_FAPer=3 then 'Instruction'"
            + "when  DPChargeDetail_FAPer=4 then 'Certificate' when DPChargeDetail_FAPer=5 then 'Day' when  DPChargeDetail_FAPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_FAPer, "
            + "case when DPChargeDetail_FixedAmount=0.00 then '' else cast(DPChargeDetail_FixedAmount as varchar) end as DPChargeDetail_FixedAmount,case when DPChargeDetail_Rate=0.000000 then '' else cast(DPChargeDetail_Rate as varchar) end as DPChargeDetail_Rate,"
            + "case when DPChargeDetail_MinAmount=0.00 then '' else cast(DPChargeDetail_MinAmount as varchar) end as DPChargeDetail_MinAmount,"
            + "case when DPChargeDetail_MaxAmount=0.00 then '' else cast(DPChargeDetail_MaxAmount as varchar) end as DPChargeDetail_MaxAmount,mdpc.DPCharge_Name"
            + " from Config_DPChargeDetail as cdp"
            + " left outer join Master_DPCharge as mdpc on cdp.DPChargeDetail_ChargeType=mdpc.DPCharge_Code where "
            + " DPChargeDetail_MainID in (select top 1 DPChargeMain_ID from Config_DPChargeMain where DPChargeMain_BenAcGrpID = @BenAcGrpID and DPChargeMain_DPID = @DPID )";
                // Clearing first leaves exactly the parameters this command names;
                // ConvertEmptyStringToNull is off so an empty value is sent as '' rather than
                // NULL, which an equality test would never match.
                DPChargeDetailDataSource.SelectParameters.Clear();
                DPChargeDetailDataSource.SelectParameters.Add(new Parameter("BenAcGrpID", TypeCode.String, benacgrpid) { ConvertEmptyStringToNull = false });
                DPChargeDetailDataSource.SelectParameters.Add(new Parameter("DPID", TypeCode.String, onlyseg) { ConvertEmptyStringToNull = false });
            }
            else
            {
                // Same projection as the '@' case, filtered on the single header id held in
                // strval.
                DPChargeDetailDataSource.SelectCommand = "select DPChargeDetail_ID,case when DPChargeDetail_MaxAmount =0.00 then ''"
             + "else case when DPChargeDetail_MaxAmountPer=1 then 'Unit' when DPChargeDetail_MaxAmountPer=2 then 'ISIN' when DPChargeDetail_MaxAmountPer=3 then 'Instruction'"
             + "when  DPChargeDetail_MaxAmountPer=4 then 'Certificate' when DPChargeDetail_MaxAmountPer=5 then 'Day' when  DPChargeDetail_MaxAmountPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_MaxAmountPer,"
             + "case when DPChargeDetail_MinAmount=0.00 then '' else case when DPChargeDetail_MinAmountPer=1 then 'Unit' when DPChargeDetail_MinAmountPer=2 then 'ISIN' when DPChargeDetail_MinAmountPer=3 then 'Instruction'"
             + "when  DPChargeDetail_MinAmountPer=4 then 'Certificate' when DPChargeDetail_MinAmountPer=5 then 'Day' when  DPChargeDetail_MinAmountPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_MinAmountPer,"
             + "case when DPChargeDetail_Rate=0.000000 then '' else case when DPChargeDetail_RatePer=1 then 'Unit' when DPChargeDetail_RatePer=2 then 'ISIN' when DPChargeDetail_RatePer=3 then 'Instruction'"
             + "when  DPChargeDetail_RatePer=4 then 'Certificate' when DPChargeDetail_RatePer=5 then 'Day' when  DPChargeDetail_RatePer=7 then '100 Units' else 'Month' end end as DPChargeDetail_RatePer,"
             + "case when DPChargeDetail_FixedAmount=0.00 then '' else case when DPChargeDetail_FAPer=1 then 'Unit' when DPChargeDetail_FAPer=2 then 'ISIN' when DPChargeDetail_FAPer=3 then 'Instruction'"
             + "when  DPChargeDetail_FAPer=4 then 'Certificate' when DPChargeDetail_FAPer=5 then 'Day' when  DPChargeDetail_FAPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_FAPer, "
             + "case when DPChargeDetail_FixedAmount=0.00 then '' else cast(DPChargeDetail_FixedAmount as varchar) end as DPChargeDetail_FixedAmount,case when DPChargeDetail_Rate=0.000000 then '' else cast(DPChargeDetail_Rate as varchar) end as DPChargeDetail_Rate,"
             + "case when DPChargeDetail_MinAmount=0.00 then '' else cast(DPChargeDetail_MinAmount as varchar) end as DPChargeDetail_MinAmount,"
             + "case when DPChargeDetail_MaxAmount=0.00 then '' else cast(DPChargeDetail_MaxAmount as varchar) end as DPChargeDetail_MaxAmount,mdpc.DPCharge_Name"
             + " from Config_DPChargeDetail as cdp"
             + " left outer join Master_DPCharge as mdpc on cdp.DPChargeDetail_ChargeType=mdpc.DPCharge_Code where "
             + " DPChargeDetail_MainID=@MainID";
                // Rebuilt on each request because this branch runs on postbacks as well as on the
                // first load.
                DPChargeDetailDataSource.SelectParameters.Clear();
                DPChargeDetailDataSource.SelectParameters.Add(new Parameter("MainID", TypeCode.String, strval) { ConvertEmptyStringToNull = false });
            }
        }
        // Binds on every request, after this request's select command and parameters are in place,
        // so the grid reflects the current filter.
        DPChargeDetailGrid.DataBind();
    }
    /// <summary>
    /// Fills the form from the id query value: an id containing "ADD" seeds defaults for a new
    /// header, and any other id is parsed as an integer header id whose stored values are copied
    /// into the labels, text boxes and combos.
    /// </summary>
    protected void ShowForm()
    {
        // Read from QueryString, so this sees the decoded id rather than the raw-URL text
        // Page_Load may have used.
        string splitval = Request.QueryString["id"].ToString();
        string[,] dppopulate;
        string[,] select;
        string[,] drp;
        string boid;
        if (splitval.Contains("ADD"))
        {
            string val = Request.QueryString["id"];
            string[] split;
            split = val.Split('/');
            // Four pieces: ar3 is looked up as a charge group code of type 3, so
            // "ADD/G01/NSDL/IN300" puts the group name followed by "[G01]" in lbl52, "NSDL[IN300]"
            // in lbl54, "G01" in customerid and "IN300" in segid.
            if (split.Length == 4)
            {

                ar4 = split[split.Length - 4];
                ar3 = split[split.Length - 3];
                select = oDBEngine.GetFieldValue("Master_ChargeGroup", "ChargeGroup_Name",
                    "ChargeGroup_Code=@Code and ChargeGroup_Type=3", 1, new SqlParameter("@Code", ar3));
                ar2 = split[split.Length - 2];
                ar1 = split[split.Length - 1];
                lbl52.Text = select[0, 0] + "[" + ar3 + "]";
                customerid.Value = ar3;
                segid.Value = ar1;

            }
            else if (split.Length == 5)//added for drilldoen depository
            {
                // Five pieces: lbl52 shows the middle piece unchanged, and the second and last
                // pieces go to customerid and segid.
                ar5 = split[split.Length - 5];
                ar4 = split[split.Length - 4];
                ar3 = split[split.Length - 3];
                ar2 = split[split.Length - 2];
                ar1 = split[split.Length - 1];
                lbl52.Text = ar3;
                customerid.Value = ar4;
                segid.Value = ar1;
            }
            else
            {
                // Any other count is split again on '|' and the last eight pieces used, so the id
                // then needs at least eight '|'-separated pieces; ar1 goes to type, ar7 to
                // customerid and ar5 to segid.
                string val1 = Request.QueryString["id"];
                split = val1.Split('|');
                ar8 = split[split.Length - 8];
                ar7 = split[split.Length - 7];
                ar6 = split[split.Length - 6];
                ar5 = split[split.Length - 5];
                ar4 = split[split.Length - 4];
                ar3 = split[split.Length - 3];
                ar2 = split[split.Length - 2];
                ar1 = split[split.Length - 1];
                type.Value = ar1;
                customerid.Value = ar7;
                segid.Value = ar5;
            }
            // A zero KeyVal tells btnSave_Click to insert a new header instead of updating one.
            Session["KeyVal"] = 0;
            Dateedit.Value = DateTime.Today;
            lbl54.Text = ar2 + '[' + ar1 + ']';
            ddldeposittype.SelectedIndex = 0;
            ddlchargebasis.SelectedIndex = 0;
            // The frequency combo starts at its fifth item and the applicable-from combo at its
            // second; every other combo starts at its first item.
            ddlfrequncy.SelectedIndex = 4;
            ddlcalbasis.SelectedIndex = 0;
            ddlappfrom.SelectedIndex = 1;
            ddlamcapp.SelectedIndex = 0;
            ddlbillingcycle.SelectedIndex = 0;
            ddlservicetax.SelectedIndex = 0;
            ddlnetrndoff.SelectedIndex = 0;
            ddltransrndoff.SelectedIndex = 0;
        }
        else
        {
            // Without an id, the ID field keeps its default 0 and KeyVal keeps whatever an earlier
            // request stored.
            if (Request.QueryString["id"]!=null)
            {
                // int.Parse throws on any id that is not a whole number, so this branch expects a
                // numeric header id.
                ID = int.Parse(Request.QueryString["id"]);
                Session["KeyVal"] = ID;
            }
            // The start date can be edited only when the page is opened with a charge query value,
            // the same value that sends Save to DPChargeMainInsertdetail.
            if (Request.QueryString["charge"] != null)
            {
                Dateedit.Enabled = true;
            }
            else
            {
                Dateedit.Enabled = false;
            }


            // The two column lists differ only in DPChargeMain_ID at index 24 of the first, which
            // moves isnull(DPChargeMain_SETT,0) from index 25 to 24; indexes 0 to 23 match in
            // both, so the shared assignments below work for either result.
            if (ID != 0)
            {

                dppopulate = oDBEngine.GetFieldValue("Config_DPChargeMain",
         "DPChargeMain_DPID,DPChargeMain_BenAcGrpID,DPChargeMain_DateFrom,DPChargeMain_ACOP,DPChargeMain_DOCM,DPChargeMain_AMC,"
         + "DPChargeMain_AMCFrequency,DPChargeMain_AMCCalculationBasis,DPChargeMain_AMCChargeBasis,DPChargeMain_INBK,DPChargeMain_INBKApplicableFrom,"
         + "DPChargeMain_SecurityDeposit,DPChargeMain_DepositType,DPChargeMain_BillingCycle,DPChargeMain_MinBillAmount,DPChargeMain_MaxBillAmount,"
         + "DPChargeMain_ServTaxBasis,DPChargeMain_BillingDay,DPChargeMain_PaymentDueDay,DPChargeMain_DelayCharge,DPChargeMain_AMCApplicableFrom,DPChargeMain_TrnRndOff,"
         + "DPChargeMain_NetRndOff,DPChargeMain_KRAC,DPChargeMain_ID,isnull(DPChargeMain_SETT,0)", "DPChargeMain_ID=" + ID, 26);
                // Index 25 is the isnull(SETT,0) column, so a header with no fee shows 0.
                TxtMSFee.Text = dppopulate[0, 25];
            }
            else // added for detail show from charge group page
            {
                dppopulate = oDBEngine.GetFieldValue("Config_DPChargeMain",
        "DPChargeMain_DPID,DPChargeMain_BenAcGrpID,DPChargeMain_DateFrom,DPChargeMain_ACOP,DPChargeMain_DOCM,DPChargeMain_AMC,"
        + "DPChargeMain_AMCFrequency,DPChargeMain_AMCCalculationBasis,DPChargeMain_AMCChargeBasis,DPChargeMain_INBK,DPChargeMain_INBKApplicableFrom,"
        + "DPChargeMain_SecurityDeposit,DPChargeMain_DepositType,DPChargeMain_BillingCycle,DPChargeMain_MinBillAmount,DPChargeMain_MaxBillAmount,"
        + "DPChargeMain_ServTaxBasis,DPChargeMain_BillingDay,DPChargeMain_PaymentDueDay,DPChargeMain_DelayCharge,DPChargeMain_AMCApplicableFrom,DPChargeMain_TrnRndOff,"
        + "DPChargeMain_NetRndOff,DPChargeMain_KRAC,isnull(DPChargeMain_SETT,0)", "DPChargeMain_ID=" + ID, 25);
                // Without the ID column the fee column sits at index 24.
                TxtMSFee.Text = dppopulate[0, 24];
            }
            // Row 0 is read by position: 0 DPID, 1 account or group code, 2 start date, and 3 to
            // 23 the remaining settings in column-list order.
            dpid = dppopulate[0, 0];
            // The label text is built in SQL as depository[dpid].
            drp = oDBEngine.GetFieldValue("tbl_master_companyDp", "dp_depository+'['+dp_dpid+']'", "dp_dpid=@DPID", 1, new SqlParameter("@DPID", dpid));
            lbl54.Text = drp[0, 0];
            dpacgrp = dppopulate[0, 1];
            // A code starting with "0" is appended to the DPID to form a BOID, e.g. DPID
            // "12345678" and code "01234567" give "1234567801234567", and the label shows the
            // holder name with characters 9 to 16, "01234567"; "1" looks the code up as an NSDL
            // beneficiary account id, and anything else as a type-3 charge group code.
            if (dpacgrp.StartsWith("0"))
            {
                boid = dppopulate[0, 0] + dpacgrp;
                accgrp = oDBEngine.GetFieldValue("Master_CdslClients",
                    "(isnull(CdslClients_FirstHolderName,''))+'[' + substring(CdslClients_BOID,9,8)+']'as d", "CdslClients_BOID=@BOID", 1, new SqlParameter("@BOID", boid));
            }
            else
                if (dpacgrp.StartsWith("1"))
                {
                    accgrp = oDBEngine.GetFieldValue("Master_NsdlClients",
                        "(isnull(NsdlClients_BenFirstHolderName,''))+'[' + cast(NsdlClients_BenAccountID as varchar) +']'as d", "NsdlClients_BenAccountID=@BenAccountID", 1, new SqlParameter("@BenAccountID", dpacgrp));

                }
                else
                {
                    accgrp = oDBEngine.GetFieldValue("Master_ChargeGroup", "ChargeGroup_Name +'[' +ChargeGroup_Code +']'",
                        "ChargeGroup_Code=@Code and ChargeGroup_Type='3'", 1, new SqlParameter("@Code", dpacgrp));

                }
            lbl52.Text = accgrp[0, 0];
            // An empty stored date clears the editor instead of passing "" to Convert.ToDateTime,
            // which would throw.
            if (dppopulate[0, 2] != "")
            {
                // Convert.ToDateTime parses the stored date text using the current culture.
                Dateedit.Value = Convert.ToDateTime(dppopulate[0, 2]);
            }
            else
            {
                Dateedit.Value = null;
            }
            txtaccopeningcharge.Text = dppopulate[0, 3];
            txtdoccharges.Text = dppopulate[0, 4];
            txtannualmintchrg.Text = dppopulate[0, 5];
            // Combos are set by item value, so each stored value has to match one of the values
            // defined for that combo.
            ddlfrequncy.Value = dppopulate[0, 6];
            ddlcalbasis.Value = dppopulate[0, 7];
            ddlchargebasis.Value = dppopulate[0, 8];
            txtibic.Text = dppopulate[0, 9];
            ddlappfrom.Value = dppopulate[0, 10];
            txtsecurityamt.Text = dppopulate[0, 11];
            ddldeposittype.Value = dppopulate[0, 12];
            ddlbillingcycle.Value = dppopulate[0, 13];
            txtminbillamt.Text = dppopulate[0, 14];
            txtmaxbillamt.Text = dppopulate[0, 15];
            ddlservicetax.Value = dppopulate[0, 16];
            txtbillingday.Text = dppopulate[0, 17];
            txtpaymentday.Text = dppopulate[0, 18];
            txtdelaychrate.Text = dppopulate[0, 19];
            ddlamcapp.Value = dppopulate[0, 20];
            // In the column list index 21 is DPChargeMain_TrnRndOff and 22 is
            // DPChargeMain_NetRndOff, hence the reversed order of these two lines.
            ddlnetrndoff.Value = dppopulate[0, 22];
            ddltransrndoff.Value = dppopulate[0, 21];
            txtKraCharges.Text = dppopulate[0, 23];
        }
    }
    /// <summary>
    /// Handles a grid callback whose parameter is a detail row id: it finds that row's
    /// DPChargeMain_MainID, points the grid query at every detail row of the same header, clears
    /// any sort and rebinds. Row 0 of the lookup is read directly, so the id sent by the client has
    /// to exist.
    /// </summary>
    protected void DPChargeDetailGrid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        string str = e.Parameters.ToString();
        string[,] value;
        value = oDBEngine.GetFieldValue("Config_DPChargeDetail", "DPChargeDetail_MainID", "DPChargeDetail_ID=@DetailID", 1, new SqlParameter("@DetailID", str));
        // Same projection as in Page_Load, filtered by the owning header id found above.
        DPChargeDetailDataSource.SelectCommand = "select DPChargeDetail_ID,case when DPChargeDetail_MaxAmount =0.00 then ''"
            + "else case when DPChargeDetail_MaxAmountPer=1 then 'Unit' when DPChargeDetail_MaxAmountPer=2 then 'ISIN' when DPChargeDetail_MaxAmountPer=3 then 'Instruction' "
            + "when  DPChargeDetail_MaxAmountPer=4 then 'Certificate' when DPChargeDetail_MaxAmountPer=5 then 'Day' when  DPChargeDetail_MaxAmountPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_MaxAmountPer,"
            + "case when DPChargeDetail_MinAmount=0.00 then '' else case when DPChargeDetail_MinAmountPer=1 then 'Unit' when DPChargeDetail_MinAmountPer=2 then 'ISIN' when DPChargeDetail_MinAmountPer=3 then 'Instruction'"
            + "when  DPChargeDetail_MinAmountPer=4 then 'Certificate' when DPChargeDetail_MinAmountPer=5 then 'Day' when  DPChargeDetail_MinAmountPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_MinAmountPer,"
            + "case when DPChargeDetail_Rate=0.000000 then '' else case when DPChargeDetail_RatePer=1 then 'Unit' when DPChargeDetail_RatePer=2 then 'ISIN' when DPChargeDetail_RatePer=3 then 'Instruction' "
            + "when  DPChargeDetail_RatePer=4 then 'Certificate' when DPChargeDetail_RatePer=5 then 'Day' when  DPChargeDetail_RatePer=7 then '100 Units' else 'Month' end end as DPChargeDetail_RatePer,"
            + "case when DPChargeDetail_FixedAmount=0.00 then '' else case when DPChargeDetail_FAPer=1 then 'Unit' when DPChargeDetail_FAPer=2 then 'ISIN' when DPChargeDetail_FAPer=3 then 'Instruction' "
            + "when  DPChargeDetail_FAPer=4 then 'Certificate' when DPChargeDetail_FAPer=5 then 'Day' when  DPChargeDetail_FAPer=7 then '100 Units' else 'Month' end end as DPChargeDetail_FAPer, "
            + "case when DPChargeDetail_FixedAmount=0.00 then '' else cast(DPChargeDetail_FixedAmount as varchar) end as DPChargeDetail_FixedAmount,case when DPChargeDetail_Rate=0.000000 then '' else cast(DPChargeDetail_Rate as varchar) end as DPChargeDetail_Rate,"
            + "case when DPChargeDetail_MinAmount=0.00 then '' else cast(DPChargeDetail_MinAmount as varchar) end as DPChargeDetail_MinAmount,"
            + "case when DPChargeDetail_MaxAmount=0.00 then '' else cast(DPChargeDetail_MaxAmount as varchar) end as DPChargeDetail_MaxAmount,mdpc.DPCharge_Name"
            + " from Config_DPChargeDetail as cdp"
            + " left outer join Master_DPCharge as mdpc on cdp.DPChargeDetail_ChargeType=mdpc.DPCharge_Code where "
        + " DPChargeDetail_MainID=@MainID";
        DPChargeDetailDataSource.SelectParameters.Clear();
        DPChargeDetailDataSource.SelectParameters.Add(new Parameter("MainID", TypeCode.String, value[0, 0]) { ConvertEmptyStringToNull = false });
        // Drops any column sort the user applied, so rows come back in the order the query returns
        // them.
        DPChargeDetailGrid.ClearSort();
        DPChargeDetailGrid.DataBind();
    }
    /// <summary>
    /// Chooses among three paths: a charge query value runs DPChargeMainInsertdetail, a nonzero
    /// KeyVal copies the row to the log and updates it, and otherwise DPChargeMainInsert runs; both
    /// insert paths report the new id by writing it to hidden fields.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {

        int userid = Convert.ToInt32(Session["userid"].ToString());
        // The session user id as text; both procedures and the update receive it as the creating
        // user.
        createuser = Session["userid"].ToString();
        // A nonzero KeyVal means an existing header is being edited, so the modifying user and the
        // database time from GetDate are recorded; for a new header both stay empty strings.
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = Session["userid"].ToString();
        }
        else
        {
            lastmodifyuser = "";
        }
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            modifydate = oDBEngine.GetDate().ToString();
        }
        else
        {
            modifydate = "";
        }

        // The charge path takes the group and DP from the CusID and SegID query values instead of
        // the hidden fields, and also sends the id query value as DPChargeMain_ID.
        if (Request.QueryString["charge"] != null)
        {

            try
            {
                // The creation time comes from the database through GetDate and is also kept in
                // Session["cdate"].
                createdate = oDBEngine.GetDate().ToString();
                Session["cdate"] = createdate;
                string s = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
                SqlConnection con = new SqlConnection(s);
                SqlCommand cmd = new SqlCommand("DPChargeMainInsertdetail", con);
                cmd.CommandType = CommandType.StoredProcedure;
                // The procedure returns the new row's id through this output parameter, which
                // holds a value only after ExecuteNonQuery has run.
                SqlParameter outputIdParam = new SqlParameter("@ResultId", System.Data.SqlDbType.BigInt);
                outputIdParam.Direction = ParameterDirection.Output;
                cmd.Parameters.AddWithValue("@DPChargeMain_BenAcGrpID", Request.QueryString["CusID"].ToString());
                cmd.Parameters.AddWithValue("@DPChargeMain_DPID", Request.QueryString["SegID"].ToString());

                // Blank text boxes send "0" and combos with no selection send an empty string, so
                // the procedure receives every parameter it is given here.
                if (Dateedit.Value != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_DateFrom", Dateedit.Value);
                }
                else
                {
                    // A null value would leave the parameter unsupplied, so an empty string is
                    // sent instead.
                    cmd.Parameters.AddWithValue("@DPChargeMain_DateFrom", "");
                }
                if (txtaccopeningcharge.Text != "")
                {
                    // ACOP, DOCM, AMC and SETT go through Convert.ToDecimal, so non-numeric text
                    // raises a FormatException that the catch below shows as an alert; the other
                    // amounts are passed as typed text.
                    cmd.Parameters.AddWithValue("@DPChargeMain_ACOP", Convert.ToDecimal(txtaccopeningcharge.Text));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_ACOP", "0");
                }
                if (txtdoccharges.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_DOCM", Convert.ToDecimal(txtdoccharges.Text));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_DOCM", "0");
                }
                if (txtannualmintchrg.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMC", Convert.ToDecimal(txtannualmintchrg.Text));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMC", "0");
                }
                if (ddlfrequncy.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCFrequency", ddlfrequncy.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCFrequency", "");
                }
                if (ddlcalbasis.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCCalculationBasis", ddlcalbasis.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCCalculationBasis", "");
                }
                if (ddlchargebasis.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCChargeBasis", ddlchargebasis.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCChargeBasis", "");
                }
                if (txtibic.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_INBK", txtibic.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_INBK", "0");
                }
                if (ddlappfrom.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_INBKApplicableFrom", ddlappfrom.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_INBKApplicableFrom", "");
                }
                if (ddlamcapp.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCApplicableFrom", ddlamcapp.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_AMCApplicableFrom", "");
                }
                if (ddltransrndoff.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_TrnRndOff", ddltransrndoff.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_TrnRndOff", "");
                }
                if (ddlnetrndoff.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_NetRndOff", ddlnetrndoff.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_NetRndOff", "");
                }
                if (txtsecurityamt.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_SecurityDeposit", txtsecurityamt.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_SecurityDeposit", "0");
                }
                if (ddldeposittype.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_DepositType", ddldeposittype.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_DepositType", "");
                }
                if (ddlbillingcycle.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_BillingCycle", ddlbillingcycle.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_BillingCycle", "");
                }
                if (ddlservicetax.SelectedItem != null)
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_ServTaxBasis", ddlservicetax.SelectedItem.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_ServTaxBasis", "");
                }
                if (txtminbillamt.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_MinBillAmount", txtminbillamt.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_MinBillAmount", "0");
                }
                if (txtmaxbillamt.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_MaxBillAmount", txtmaxbillamt.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_MaxBillAmount", "0");
                }
                if (txtdelaychrate.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_DelayCharge", txtdelaychrate.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_DelayCharge", "0");
                }
                if (txtbillingday.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_BillingDay", txtbillingday.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_BillingDay", "0");
                }
                if (txtpaymentday.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_PaymentDueDay", txtpaymentday.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_PaymentDueDay", "0");
                }
                cmd.Parameters.AddWithValue("@DPChargeMain_CreateUser", createuser);
                cmd.Parameters.AddWithValue("@DPChargeMain_CreateDateTime", createdate);
                cmd.Parameters.AddWithValue("@DPChargeMain_ModifyUser", lastmodifyuser);
                // Convert.ToInt32 on the id query value; an id that is not a whole number raises
                // before the procedure runs and also ends in the alert.
                cmd.Parameters.AddWithValue("@DPChargeMain_ID", Convert.ToInt32(Request.QueryString["id"].ToString()));
                cmd.Parameters.Add(outputIdParam);
                if (txtKraCharges.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_KraCharges", txtKraCharges.Text);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_KraCharges", "0");
                }
                if (TxtMSFee.Text != "")
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_SETT", Convert.ToDecimal(TxtMSFee.Text));
                }
                else
                {
                    cmd.Parameters.AddWithValue("@DPChargeMain_SETT", "0");
                }
                // The using block closes the connection once the procedure has run, even if it
                // throws.
                using (con)
                {
                    con.Open();
                    cmd.ExecuteNonQuery();
                }
                // An output parameter the procedure leaves unset holds DBNull, whose ToString is
                // an empty string, so the check below skips the prompt.
                hddnid.Value = outputIdParam.Value.ToString();

                if (hddnid.Value != "")
                {
                    hdngroupid.Value = hddnid.Value;
                    // Prompts the user to add detail rows and disables Save, so a second click on
                    // this rendering cannot insert another header.
                    ClientScript.RegisterStartupScript(this.GetType(), "js", "<script>alert(' Please Add DP Charge Detail ')</script>");
                    this.btnSave.Enabled = false;
                }
            }
            catch (Exception e1)
            {
                // JavaScriptStringEncode escapes quotes and line breaks in the message so it
                // cannot end the script's string literal early.
                ClientScript.RegisterStartupScript(this.GetType(), "js", "<script>alert('" + HttpUtility.JavaScriptStringEncode(e1.Message) + "')</script>");
            }

        }
        else
        {
            // Edit path: no charge query value and a nonzero KeyVal set by ShowForm from a numeric
            // id.
            if (int.Parse(Session["KeyVal"].ToString()) != 0)
            {
                // Each blank text box becomes "0" before being bound to the update's SQL
                // parameters.
                if (txtaccopeningcharge.Text != "")
                {
                    accopeningcharge = txtaccopeningcharge.Text;
                }
                else
                {
                    accopeningcharge = "0";
                }
                if (txtdoccharges.Text != "")
                {
                    doccharges = txtdoccharges.Text;
                }
                else
                {
                    doccharges = "0";
                }
                if (txtannualmintchrg.Text != "")
                {
                    annualmintchrg = txtannualmintchrg.Text;
                }
                else
                {
                    annualmintchrg = "0";
                }
                if (txtibic.Text != "")
                {
                    ibic = txtibic.Text;
                }
                else
                {
                    ibic = "0";
                }
                if (txtsecurityamt.Text != "")
                {
                    securityamt = txtsecurityamt.Text;
                }
                else
                {
                    securityamt = "0";
                }
                if (txtminbillamt.Text != "")
                {
                    minbillamt = txtminbillamt.Text;
                }
                else
                {
                    minbillamt = "0";
                }
                if (txtmaxbillamt.Text != "")
                {
                    maxbillam = txtmaxbillamt.Text;
                }
                else
                {
                    maxbillam = "0";
                }
                if (txtbillingday.Text != "")
                {
                    billingday = txtbillingday.Text;
                }
                else
                {
                    billingday = "0";
                }
                if (txtpaymentday.Text != "")
                {
                    paymentday = txtpaymentday.Text;
                }
                else
                {
                    paymentday = "0";
                }
                if (txtdelaychrate.Text != "")
                {
                    delaychrate = txtdelaychrate.Text;
                }
                else
                {
                    delaychrate = "0";
                }
                if (txtKraCharges.Text != "")
                {
                    KraCharges = txtKraCharges.Text;
                }
                else
                {
                    KraCharges = "0";
                }
                // The fee is parsed before anything is written, so a non-numeric fee raises
                // FormatException and leaves both the log and the row unchanged.
                decimal MF = 0;
                if (TxtMSFee.Text != "")
                {
                    MF = Convert.ToDecimal(TxtMSFee.Text);

                }
                else
                {
                    MF = 0;
                }

                // The SET text binds the amount fields as named parameters and writes combo
                // values, user ids, the fee and the modify time directly; only DateFrom and the
                // modify time are quoted. Every combo needs a selection here, since
                // SelectedItem.Value is read without a check.
                string moveexist = "DPChargeMain_DateFrom='" + Dateedit.Value
               + "',DPChargeMain_ACOP=@ACOP"
               + ",DPChargeMain_DOCM=@DOCM"
               + ", DPChargeMain_AMC="
               + "@AMC,DPChargeMain_AMCFrequency= " + ddlfrequncy.SelectedItem.Value.ToString()
               + ",DPChargeMain_AMCCalculationBasis=" + ddlcalbasis.SelectedItem.Value.ToString()
               + ",DPChargeMain_AMCChargeBasis=" + ddlchargebasis.SelectedItem.Value.ToString()
               + ",DPChargeMain_INBK=@INBK"
               + ",DPChargeMain_INBKApplicableFrom=" + ddlappfrom.SelectedItem.Value.ToString()
               + ",DPChargeMain_SecurityDeposit=@SecurityDeposit"
               + ",DPChargeMain_DepositType=" + ddldeposittype.SelectedItem.Value.ToString()
               + ",DPChargeMain_BillingCycle=" + ddlbillingcycle.SelectedItem.Value.ToString()
               + ",DPChargeMain_MinBillAmount=@MinBillAmount"
               + ",DPChargeMain_MaxBillAmount=@MaxBillAmount"
               + ",DPChargeMain_ServTaxBasis=" + ddlservicetax.SelectedItem.Value.ToString()
               + ",DPChargeMain_BillingDay=@BillingDay"
               + ",DPChargeMain_PaymentDueDay=@PaymentDueDay"
               + ",DPChargeMain_DelayCharge=@DelayCharge"
               + ",DPChargeMain_CreateUser=" + createuser + "" + ",DPChargeMain_ModifyUser=" + lastmodifyuser + "" + ",DPChargeMain_ModifyDateTime='" + modifydate + "'"
               + ",DPChargeMain_AMCApplicableFrom=" + ddlamcapp.SelectedItem.Value.ToString()
               + ",DPChargeMain_TrnRndOff=" + ddltransrndoff.SelectedItem.Value.ToString()
               + ",DPChargeMain_NetRndOff=" + ddlnetrndoff.SelectedItem.Value.ToString()
               + ",DPChargeMain_KRAC=@KRAC,DPChargeMain_SETT=" + MF + "";

                // The current row is copied to Config_DPChargeMain_Log with status 'U' before the
                // update, so the log keeps the values being replaced; doing this after
                // SetFieldValue would log the new values. The 31 log columns before the status are
                // listed in the order they pair with '*'.
                oDBEngine.InsertDataFromAnotherTable(@"Config_DPChargeMain_Log(DPChargeMain_ID, DPChargeMain_DPID, DPChargeMain_BenAcGrpID, DPChargeMain_DateFrom, DPChargeMain_DateTo, DPChargeMain_ACOP, DPChargeMain_DOCM, DPChargeMain_AMC, DPChargeMain_AMCApplicableFrom, DPChargeMain_AMCFrequency, DPChargeMain_AMCCalculationBasis, DPChargeMain_AMCChargeBasis, DPChargeMain_INBK, DPChargeMain_INBKApplicableFrom, DPChargeMain_SecurityDeposit, DPChargeMain_DepositType,DPChargeMain_BillingCycle,DPChargeMain_MinBillAmount,DPChargeMain_MaxBillAmount,DPChargeMain_ServTaxBasis,DPChargeMain_BillingDay,DPChargeMain_PaymentDueDay,DPChargeMain_DelayCharge,DPChargeMain_TrnRndOff,DPChargeMain_NetRndOff,DPChargeMain_CreateUser,DPChargeMain_CreateDateTime,DPChargeMain_ModifyUser,DPChargeMain_ModifyDateTime,DPChargeMain_KRAC,DPChargeMain_SETT,DPChargeMain_status)", "Config_DPChargeMain", "*,'U'", " DPChargeMain_ID='" + Session["KeyVal"].ToString() + "'");
                // The update is limited to the row whose id is in Session["KeyVal"]; the eleven
                // parameters supply the values named in the SET text.
                oDBEngine.SetFieldValue("Config_DPChargeMain", moveexist, " DPChargeMain_ID='" + Session["KeyVal"].ToString() + "'",
                    new SqlParameter("@ACOP", accopeningcharge), new SqlParameter("@DOCM", doccharges), new SqlParameter("@AMC", annualmintchrg),
                    new SqlParameter("@INBK", ibic), new SqlParameter("@SecurityDeposit", securityamt), new SqlParameter("@MinBillAmount", minbillamt),
                    new SqlParameter("@MaxBillAmount", maxbillam), new SqlParameter("@BillingDay", billingday), new SqlParameter("@PaymentDueDay", paymentday),
                    new SqlParameter("@DelayCharge", delaychrate), new SqlParameter("@KRAC", KraCharges));

                // Reloads the page with the same id so ShowForm reads back the saved values;
                // passing false ends the response without aborting the thread.
                Response.Redirect("DPChargeMain.aspx?id=" + Session["KeyVal"], false);
            }
            else
            {
                // New header: the group and DP come from the customerid and segid hidden fields
                // that ShowForm set when the page opened on an "ADD" id, and their values return
                // with the postback.
                try
                {
                    createdate = oDBEngine.GetDate().ToString();
                    Session["cdate"] = createdate;
                    string s = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
                    SqlConnection con = new SqlConnection(s);
                    // Same parameters and defaults as the charge path, except that no
                    // DPChargeMain_ID is sent.
                    SqlCommand cmd = new SqlCommand("DPChargeMainInsert", con);
                    cmd.CommandType = CommandType.StoredProcedure;
                    SqlParameter outputIdParam = new SqlParameter("@ResultId", System.Data.SqlDbType.BigInt);
                    outputIdParam.Direction = ParameterDirection.Output;
                    cmd.Parameters.AddWithValue("@DPChargeMain_BenAcGrpID", customerid.Value);
                    cmd.Parameters.AddWithValue("@DPChargeMain_DPID", segid.Value);
                    if (Dateedit.Value != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DateFrom", Dateedit.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DateFrom", "");
                    }
                    if (txtaccopeningcharge.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_ACOP", Convert.ToDecimal(txtaccopeningcharge.Text));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_ACOP", "0");
                    }
                    if (txtdoccharges.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DOCM", Convert.ToDecimal(txtdoccharges.Text));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DOCM", "0");
                    }
                    if (txtannualmintchrg.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMC", Convert.ToDecimal(txtannualmintchrg.Text));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMC", "0");
                    }
                    if (ddlfrequncy.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCFrequency", ddlfrequncy.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCFrequency", "");
                    }
                    if (ddlcalbasis.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCCalculationBasis", ddlcalbasis.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCCalculationBasis", "");
                    }
                    if (ddlchargebasis.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCChargeBasis", ddlchargebasis.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCChargeBasis", "");
                    }
                    if (txtibic.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_INBK", txtibic.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_INBK", "0");
                    }
                    if (ddlappfrom.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_INBKApplicableFrom", ddlappfrom.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_INBKApplicableFrom", "");
                    }
                    if (ddlamcapp.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCApplicableFrom", ddlamcapp.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_AMCApplicableFrom", "");
                    }
                    if (ddltransrndoff.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_TrnRndOff", ddltransrndoff.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_TrnRndOff", "");
                    }
                    if (ddlnetrndoff.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_NetRndOff", ddlnetrndoff.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_NetRndOff", "");
                    }
                    if (txtsecurityamt.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_SecurityDeposit", txtsecurityamt.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_SecurityDeposit", "0");
                    }
                    if (ddldeposittype.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DepositType", ddldeposittype.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DepositType", "");
                    }
                    if (ddlbillingcycle.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_BillingCycle", ddlbillingcycle.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_BillingCycle", "");
                    }
                    if (ddlservicetax.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_ServTaxBasis", ddlservicetax.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_ServTaxBasis", "");
                    }
                    if (txtminbillamt.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_MinBillAmount", txtminbillamt.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_MinBillAmount", "0");
                    }
                    if (txtmaxbillamt.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_MaxBillAmount", txtmaxbillamt.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_MaxBillAmount", "0");
                    }
                    if (txtdelaychrate.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DelayCharge", txtdelaychrate.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_DelayCharge", "0");
                    }
                    if (txtbillingday.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_BillingDay", txtbillingday.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_BillingDay", "0");
                    }
                    if (txtpaymentday.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_PaymentDueDay", txtpaymentday.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_PaymentDueDay", "0");
                    }
                    cmd.Parameters.AddWithValue("@DPChargeMain_CreateUser", createuser);
                    cmd.Parameters.AddWithValue("@DPChargeMain_CreateDateTime", createdate);
                    cmd.Parameters.AddWithValue("@DPChargeMain_ModifyUser", lastmodifyuser);
                    cmd.Parameters.Add(outputIdParam);
                    if (txtKraCharges.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_KraCharges", txtKraCharges.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_KraCharges", "0");
                    }
                    if (TxtMSFee.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_SETT", Convert.ToDecimal(TxtMSFee.Text));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@DPChargeMain_SETT", "0");
                    }
                    using (con)
                    {
                        con.Open();
                        cmd.ExecuteNonQuery();
                    }
                    // As on the charge path, the new id goes to hddnid and hdngroupid, the user is
                    // prompted for detail rows and Save is disabled.
                    hddnid.Value = outputIdParam.Value.ToString();

                    if (hddnid.Value != "")
                    {
                        hdngroupid.Value = hddnid.Value;
                        ClientScript.RegisterStartupScript(this.GetType(), "js", "<script>alert('Please Add DP Charge Detail')</script>");
                        this.btnSave.Enabled = false;
                    }
                }
                catch (Exception e2)
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "js", "<script>alert('" + HttpUtility.JavaScriptStringEncode(e2.Message) + "')</script>");
                }
            }
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
    }
}
