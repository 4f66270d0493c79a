// Designer file: the controls declared in the page's markup.
public partial class management_cdslHolding_frmPhone
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
