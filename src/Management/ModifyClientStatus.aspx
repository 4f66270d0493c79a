<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ModifyClientStatus.aspx.cs" Inherits="Management_ModifyClientStatus" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Dormant Clients</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function height() { if (window.frameElement) window.frameElement.height = document.body.scrollHeight; }
        function Page_Load() { height(); }
        function Go() { CbpButtons.PerformCallback(CmbExec.GetValue() + '~'); }
        function CbpButtons_EndCallback(s) {
            if (s.cpWhichCall == 'ExportExcel') document.getElementById('btnExport').click();
            else if (s.cpWhichCall == 'NoData') alert('No dormant client found.');
            else if (s.cpWhichCall == 'UpdtSuccess') alert('Status updated.');
            else if (s.cpWhichCall == 'UpdtFail') alert('Status could not be updated.');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>Company</td><td><dxe:ASPxComboBox ID="CmbCompany" runat="server" ClientInstanceName="CmbCompany" /></td></tr>
            <tr><td>Trade Date</td><td><dxe:ASPxDateEdit ID="DtTradeDate" runat="server" EditFormatString="dd-MM-yyyy" /></td></tr>
            <tr><td>No trade for (days)</td><td><asp:TextBox ID="txtDormantDay" runat="server" Text="180" /></td></tr>
            <tr><td>Action</td><td><dxe:ASPxComboBox ID="CmbExec" runat="server" ClientInstanceName="CmbExec">
                <Items><dxe:ListEditItem Value="E" Text="Export" /><dxe:ListEditItem Value="S" Text="Set Status" /></Items>
            </dxe:ASPxComboBox></td></tr>
            <tr><td>Set status to</td><td><dxe:ASPxComboBox ID="CmbClntStatus" runat="server" ClientInstanceName="CmbClntStatus" /></td></tr>
        </table>
        <dxcp:ASPxCallbackPanel ID="CbpButtons" runat="server" ClientInstanceName="CbpButtons" OnCallback="CbpButtons_Callback"
            ClientSideEvents-EndCallback="function(s,e){CbpButtons_EndCallback(s);}">
            <input type="button" value="Go" onclick="Go()" />
        </dxcp:ASPxCallbackPanel>
        <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" style="display:none" />
    </form>
</body>
</html>
