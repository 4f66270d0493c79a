<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="POADetail.aspx.cs" Inherits="management_OfflineClient_POADetail" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>POA Detail</title></head>
<body>
    <form id="form1" runat="server">
        <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server">
            <TabPages>
                <dxtc:TabPage Name="General" Text="General" />
                <dxtc:TabPage Name="FirstHolder" Text="First Holder" />
                <dxtc:TabPage Name="SecondHolder" Text="Second Holder" />
                <dxtc:TabPage Name="ThirdHolder" Text="Third Holder" />
                <dxtc:TabPage Name="Nominee" Text="Nominee" />
                <dxtc:TabPage Name="BankRelated" Text="Bank Related" />
                <dxtc:TabPage Name="Address" Text="Address" />
                <dxtc:TabPage Name="AuthorizedSignatories" Text="Authorized Signatories" />
                <dxtc:TabPage Name="Signature" Text="Signature" />
            </TabPages>
        </dxtc:ASPxPageControl>
        <dxwgv:ASPxGridView ID="POADetailGrid" runat="server" OnCellEditorInitialize="POADetailGrid_CellEditorInitialize" />
    </form>
</body>
</html>
