<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_stampregister_iframeFo.aspx.cs" Inherits="management_frm_stampregister_iframeFo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Stamp Register</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function height() { if (window.frameElement) window.frameElement.height = document.body.scrollHeight; }
        function comparison() { var t = cmbtype.GetText(); return t != 'Exchange' && t != 'Provisional'; }
        function nodisplay() {
            document.getElementById('divRegister').style.display = comparison() ? 'none' : '';
            document.getElementById('divComparison').style.display = comparison() ? '' : 'none';
            document.getElementById('spanDiff').style.display = comparison() ? '' : 'none';
        }
        function Show() {
            nodisplay();
            if (comparison()) StampRegister.PerformCallback(''); else StampRegisterGrid.PerformCallback('');
        }
        function Filter(grid, all) { grid.PerformCallback(all ? 'All' : 's'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        Date: <dxe:ASPxDateEdit ID="cmbDate" runat="server" ClientInstanceName="cmbDate">
            <ClientSideEvents DateChanged="function(s,e){Show();}" />
        </dxe:ASPxDateEdit>
        Type: <dxe:ASPxComboBox ID="cmbtype" runat="server" ClientInstanceName="cmbtype">
            <Items>
                <dxe:ListEditItem Text="Exchange" Value="Exch" />
                <dxe:ListEditItem Text="Provisional" Value="Prov" />
                <dxe:ListEditItem Text="Exchange vs Provisional" Value="Comp" />
            </Items>
            <ClientSideEvents SelectedIndexChanged="function(s,e){Show();}" />
        </dxe:ASPxComboBox>
        <span id="spanDiff"><asp:CheckBox ID="Chkdiff" runat="server" Text="Only differences" onclick="Show();" /></span>
        <div id="divRegister">
            <a href="javascript:Filter(StampRegisterGrid,false)">Filter</a> <a href="javascript:Filter(StampRegisterGrid,true)">All</a>
            <dxwgv:ASPxGridView ID="StampRegisterGrid" runat="server" ClientInstanceName="StampRegisterGrid" DataSourceID="StampRegisterDataSource"
                KeyFieldName="StampSummary_ID" OnCustomCallback="StampRegisterGrid_CustomCallback"
                OnCustomJSProperties="StampRegisterGrid_CustomJSProperties" OnSummaryDisplayText="StampRegisterGrid_SummaryDisplayText">
                <Columns>
                    <dxwgv:GridViewDataTextColumn FieldName="name" Caption="Client Name" VisibleIndex="0" />
                    <dxwgv:GridViewDataTextColumn FieldName="StampSummary_CustomerUcc" Caption="UCC" VisibleIndex="1" />
                    <dxwgv:GridViewDataTextColumn FieldName="StampSummary_TotalStamp" Caption="Total Stamp" VisibleIndex="2" />
                    <dxwgv:GridViewDataTextColumn FieldName="StampSummary_RoundOffAmount" Caption="Round Off" VisibleIndex="3" />
                    <dxwgv:GridViewDataTextColumn FieldName="StampSummary_NetStamp" Caption="Net Stamp" VisibleIndex="4" />
                </Columns>
                <TotalSummary>
                    <dxwgv:ASPxSummaryItem FieldName="StampSummary_NetStamp" SummaryType="Sum" />
                </TotalSummary>
                <SettingsDetail ShowDetailRow="true" />
                <Templates>
                    <DetailRow>
                        <dxwgv:ASPxGridView ID="StampDetailRegisterGrid" runat="server" DataSourceID="DataSourcedetailStampGrid"
                            OnBeforePerformDataSelect="StampDetailRegisterGrid_DataSelect">
                            <Columns>
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_SecuritySymbol" Caption="Security" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_FutureSaleValue" Caption="Future Sale Value" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_FutureStamp" Caption="Future Stamp" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_OptionSaleValue" Caption="Option Sale Value" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_OptionStamp" Caption="Option Stamp" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_DeliveryBuyValue" Caption="Delivery Buy Value" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_DeliveryBuyStamp" Caption="Delivery Buy Stamp" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_DifferenceSaleValue" Caption="Difference Sale Value" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_DifferenceStamp" Caption="Difference Stamp" />
                                <dxwgv:GridViewDataTextColumn FieldName="Stamp_TotalStamp" Caption="Total Stamp" />
                            </Columns>
                        </dxwgv:ASPxGridView>
                    </DetailRow>
                </Templates>
            </dxwgv:ASPxGridView>
        </div>
        <div id="divComparison">
            <a href="javascript:Filter(StampRegister,false)">Filter</a> <a href="javascript:Filter(StampRegister,true)">All</a>
            <dxwgv:ASPxGridView ID="StampRegister" runat="server" ClientInstanceName="StampRegister" DataSourceID="StampDataSource"
                KeyFieldName="provclient" OnCustomCallback="StampRegister_CustomCallback"
                OnCustomJSProperties="StampRegister_CustomJSProperties" OnSummaryDisplayText="StampRegister_SummaryDisplayText">
                <Columns>
                    <dxwgv:GridViewDataTextColumn FieldName="Name" Caption="Client Name" VisibleIndex="0" />
                    <dxwgv:GridViewDataTextColumn FieldName="UCC" Caption="UCC" VisibleIndex="1" />
                    <dxwgv:GridViewDataTextColumn FieldName="ExchStamp" Caption="Exchange Stamp" VisibleIndex="2" />
                    <dxwgv:GridViewDataTextColumn FieldName="ProvStamp" Caption="Provisional Stamp" VisibleIndex="3" />
                    <dxwgv:GridViewDataTextColumn FieldName="Diffr" Caption="Difference" VisibleIndex="4" />
                </Columns>
                <TotalSummary>
                    <dxwgv:ASPxSummaryItem FieldName="ExchStamp" SummaryType="Sum" />
                    <dxwgv:ASPxSummaryItem FieldName="ProvStamp" SummaryType="Sum" />
                    <dxwgv:ASPxSummaryItem FieldName="Diffr" SummaryType="Sum" />
                </TotalSummary>
            </dxwgv:ASPxGridView>
        </div>
        <asp:SqlDataSource ID="StampRegisterDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" EnableViewState="false" />
        <asp:SqlDataSource ID="DataSourcedetailStampGrid" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" EnableViewState="false" />
        <asp:SqlDataSource ID="StampDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" EnableViewState="false" />
    </form>
</body>
</html>
