// Designer file: the controls declared in the page's markup.
public partial class management_OfflineClient_POADetail
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::DevExpress.Web.ASPxTabControl.ASPxPageControl ASPxPageControl1;
    protected global::DevExpress.Web.ASPxGridView.ASPxGridView POADetailGrid;
}
