<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DPChargeMain.aspx.cs" Inherits="management_DPChargeMain" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>DP Charges</title></head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hdngroupid" runat="server" />
        <asp:HiddenField ID="customerid" runat="server" />
        <asp:HiddenField ID="segid" runat="server" />
        <asp:HiddenField ID="type" runat="server" />
        <asp:HiddenField ID="hddnmainbid" runat="server" />
        <asp:HiddenField ID="hddnid" runat="server" />
        <table>
            <tr><td>Account / Group</td><td><asp:Label ID="lbl52" runat="server" /></td></tr>
            <tr><td>DP</td><td><asp:Label ID="lbl54" runat="server" /></td></tr>
            <tr><td>From Date</td><td><dxe:ASPxDateEdit ID="Dateedit" runat="server" /></td></tr>
            <tr><td>Deposit Type</td><td><dxe:ASPxComboBox ID="ddldeposittype" runat="server"><Items><dxe:ListEditItem Value="1" Text="Refundable" /><dxe:ListEditItem Value="2" Text="Non Refundable" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>AMC Charge Basis</td><td><dxe:ASPxComboBox ID="ddlchargebasis" runat="server"><Items><dxe:ListEditItem Value="1" Text="Account" /><dxe:ListEditItem Value="2" Text="Holding" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>AMC Frequency</td><td><dxe:ASPxComboBox ID="ddlfrequncy" runat="server"><Items><dxe:ListEditItem Value="1" Text="One Time" /><dxe:ListEditItem Value="2" Text="Monthly" /><dxe:ListEditItem Value="3" Text="Quarterly" /><dxe:ListEditItem Value="4" Text="Half Yearly" /><dxe:ListEditItem Value="5" Text="Yearly" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>AMC Calculation Basis</td><td><dxe:ASPxComboBox ID="ddlcalbasis" runat="server"><Items><dxe:ListEditItem Value="1" Text="Calendar Period" /><dxe:ListEditItem Value="2" Text="From Account Opening" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>Inter Bank Charge From</td><td><dxe:ASPxComboBox ID="ddlappfrom" runat="server"><Items><dxe:ListEditItem Value="1" Text="Account Opening" /><dxe:ListEditItem Value="2" Text="Next Billing Cycle" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>AMC Applicable From</td><td><dxe:ASPxComboBox ID="ddlamcapp" runat="server"><Items><dxe:ListEditItem Value="1" Text="Account Opening" /><dxe:ListEditItem Value="2" Text="Next Month" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>Billing Cycle</td><td><dxe:ASPxComboBox ID="ddlbillingcycle" runat="server"><Items><dxe:ListEditItem Value="1" Text="Monthly" /><dxe:ListEditItem Value="2" Text="Quarterly" /><dxe:ListEditItem Value="3" Text="Half Yearly" /><dxe:ListEditItem Value="4" Text="Yearly" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>Service Tax Basis</td><td><dxe:ASPxComboBox ID="ddlservicetax" runat="server"><Items><dxe:ListEditItem Value="1" Text="On Bill" /><dxe:ListEditItem Value="2" Text="On Each Charge" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>Net Amount Round Off</td><td><dxe:ASPxComboBox ID="ddlnetrndoff" runat="server"><Items><dxe:ListEditItem Value="1" Text="Nearest Rupee" /><dxe:ListEditItem Value="2" Text="Next Rupee" /><dxe:ListEditItem Value="3" Text="No Round Off" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>Transaction Round Off</td><td><dxe:ASPxComboBox ID="ddltransrndoff" runat="server"><Items><dxe:ListEditItem Value="1" Text="Nearest Paisa" /><dxe:ListEditItem Value="2" Text="Nearest Rupee" /><dxe:ListEditItem Value="3" Text="No Round Off" /></Items></dxe:ASPxComboBox></td></tr>
            <tr><td>Account Opening Charge</td><td><asp:TextBox ID="txtaccopeningcharge" runat="server" /></td></tr>
            <tr><td>Documentation Charge</td><td><asp:TextBox ID="txtdoccharges" runat="server" /></td></tr>
            <tr><td>Annual Maintenance Charge</td><td><asp:TextBox ID="txtannualmintchrg" runat="server" /></td></tr>
            <tr><td>Inter Bank Charge</td><td><asp:TextBox ID="txtibic" runat="server" /></td></tr>
            <tr><td>Security Deposit</td><td><asp:TextBox ID="txtsecurityamt" runat="server" /></td></tr>
            <tr><td>Minimum Bill Amount</td><td><asp:TextBox ID="txtminbillamt" runat="server" /></td></tr>
            <tr><td>Maximum Bill Amount</td><td><asp:TextBox ID="txtmaxbillamt" runat="server" /></td></tr>
            <tr><td>Billing Day</td><td><asp:TextBox ID="txtbillingday" runat="server" /></td></tr>
            <tr><td>Payment Due Day</td><td><asp:TextBox ID="txtpaymentday" runat="server" /></td></tr>
            <tr><td>Delay Charge Rate</td><td><asp:TextBox ID="txtdelaychrate" runat="server" /></td></tr>
            <tr><td>KRA Charges</td><td><asp:TextBox ID="txtKraCharges" runat="server" /></td></tr>
            <tr><td>Settlement Fee</td><td><asp:TextBox ID="TxtMSFee" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" OnClientClick="history.back(); return false;" />
        <asp:SqlDataSource ID="DPChargeDetailDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" EnableViewState="false" />
        <dxwgv:ASPxGridView ID="DPChargeDetailGrid" runat="server" DataSourceID="DPChargeDetailDataSource" KeyFieldName="DPChargeDetail_ID"
            OnCustomCallback="DPChargeDetailGrid_CustomCallback">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="DPCharge_Name" Caption="Charge" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_FixedAmount" Caption="Fixed Amount" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_FAPer" Caption="Per" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_Rate" Caption="Rate" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_RatePer" Caption="Per" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_MinAmount" Caption="Minimum" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_MinAmountPer" Caption="Per" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_MaxAmount" Caption="Maximum" />
                <dxwgv:GridViewDataTextColumn FieldName="DPChargeDetail_MaxAmountPer" Caption="Per" />
            </Columns>
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>
