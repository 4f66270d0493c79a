// Designer file: the controls declared in the page's markup.
public partial class management_frm_stampregister_iframeFo
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit cmbDate;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox cmbtype;
    protected global::System.Web.UI.WebControls.CheckBox Chkdiff;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView StampRegisterGrid;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView StampRegister;
    protected global::System.Web.UI.WebControls.SqlDataSource StampRegisterDataSource;
    protected global::System.Web.UI.WebControls.SqlDataSource DataSourcedetailStampGrid;
    protected global::System.Web.UI.WebControls.SqlDataSource StampDataSource;
}
