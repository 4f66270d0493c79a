// Designer file: the controls declared in the page's markup.
public partial class Management_ModifyClientStatus
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox CmbCompany;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox CmbClntStatus;
    protected global::DevExpress.Web.ASPxEditors.ASPxComboBox CmbExec;
    protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit DtTradeDate;
    protected global::System.Web.UI.WebControls.TextBox txtDormantDay;
    protected global::DevExpress.Web.ASPxCallbackPanel.ASPxCallbackPanel CbpButtons;
    protected global::System.Web.UI.WebControls.Button btnExport;
}
