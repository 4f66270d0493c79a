// Designer file: the controls declared in the page's markup.
public partial class Login
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.Panel pnlLogin;
    protected global::System.Web.UI.WebControls.TextBox txtUserId;
    protected global::System.Web.UI.WebControls.TextBox txtPassword;
    protected global::System.Web.UI.WebControls.Button btnLogin;
    protected global::System.Web.UI.WebControls.Label lblMessage;
    protected global::System.Web.UI.WebControls.Panel pnlPages;
}
