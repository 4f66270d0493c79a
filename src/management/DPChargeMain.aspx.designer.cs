// Designer file: the controls declared in the page's markup.
public partial class management_DPChargeMain
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit Dateedit;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddldeposittype;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlchargebasis;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlfrequncy;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlcalbasis;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlappfrom;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlamcapp;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlbillingcycle;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlservicetax;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlnetrndoff;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddltransrndoff;
    protected global::System.Web.UI.WebControls.TextBox TxtMSFee;
    protected global::System.Web.UI.WebControls.TextBox txtaccopeningcharge;
    protected global::System.Web.UI.WebControls.TextBox txtdoccharges;
    protected global::System.Web.UI.WebControls.TextBox txtannualmintchrg;
    protected global::System.Web.UI.WebControls.TextBox txtibic;
    protected global::System.Web.UI.WebControls.TextBox txtsecurityamt;
    protected global::System.Web.UI.WebControls.TextBox txtminbillamt;
    protected global::System.Web.UI.WebControls.TextBox txtmaxbillamt;
    protected global::System.Web.UI.WebControls.TextBox txtbillingday;
    protected global::System.Web.UI.WebControls.TextBox txtpaymentday;
    protected global::System.Web.UI.WebControls.TextBox txtdelaychrate;
    protected global::System.Web.UI.WebControls.TextBox txtKraCharges;
    protected global::System.Web.UI.WebControls.HiddenField hdngroupid;
    protected global::System.Web.UI.WebControls.HiddenField customerid;
    protected global::System.Web.UI.WebControls.HiddenField segid;
    protected global::System.Web.UI.WebControls.HiddenField type;
    protected global::System.Web.UI.WebControls.HiddenField hddnmainbid;
    protected global::System.Web.UI.WebControls.HiddenField hddnid;
    protected global::System.Web.UI.WebControls.Label lbl52;
    protected global::System.Web.UI.WebControls.Label lbl54;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView DPChargeDetailGrid;
    protected global::System.Web.UI.WebControls.SqlDataSource DPChargeDetailDataSource;
}
