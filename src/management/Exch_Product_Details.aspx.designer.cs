// Designer file: the controls declared in the page's markup.
public partial class management_Exch_Product_Details
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.ImageButton imgBtnCharts;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblShowDt;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell tdPN;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow tr_PN;
    protected global::System.Web.UI.WebControls.TextBox txtProductName;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit fromdate;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit ToDate;
    protected global::System.Web.UI.WebControls.Button btnShow;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdExchDetails;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdCropActionDetails;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdDailyStatDetails;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdIssueCapitalDetails;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView grdIndexMember;
}
