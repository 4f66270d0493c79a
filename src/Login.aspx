<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="pnlLogin" runat="server">
            User id: <asp:TextBox ID="txtUserId" runat="server" />
            Password: <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" />
            <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
        </asp:Panel>
        <asp:Label ID="lblMessage" runat="server" />
        <asp:Panel ID="pnlPages" runat="server" Visible="false">
            <ul>
                <li><a href="management/cdslHolding/frmPhone.aspx">Phone</a></li>
                <li><a href="management/OfflineClient/POADetail.aspx?id=ADD">POA detail</a></li>
                <li><a href="management/frm_stampregister_iframeFo.aspx">Stamp register</a></li>
                <li><a href="management/Exch_Product_Details.aspx?id=1&amp;Flag=Exc">Product details</a></li>
                <li><a href="management/StpFiles.aspx">STP files</a></li>
                <li><a href="management/DPChargeMain.aspx?id=ADD/G01/CDSL/12345678">DP charges</a></li>
                <li><a href="Management/ModifyClientStatus.aspx">Dormant clients</a></li>
            </ul>
        </asp:Panel>
    </form>
</body>
</html>
