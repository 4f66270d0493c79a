<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Exch_Product_Details.aspx.cs" Inherits="management_Exch_Product_Details" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Product Details</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function height() { if (window.frameElement) window.frameElement.height = document.body.scrollHeight; }
        function Page_Load() { height(); }
        function OnMoreInfoClick(id, from, to) {
            alert('Daily statistics of product ' + id + ' from ' + from + ' to ' + to);
            return false;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td id="tdPN" runat="server"></td></tr>
            <tr id="tr_PN" runat="server">
                <td>
                    <asp:TextBox ID="txtProductName" runat="server" />
                    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                    <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
                </td>
            </tr>
        </table>
        <table id="tblShowDt" runat="server">
            <tr>
                <td>From <dxe:ASPxDateEdit ID="fromdate" runat="server" EditFormatString="dd-MM-yyyy" /></td>
                <td>To <dxe:ASPxDateEdit ID="ToDate" runat="server" EditFormatString="dd-MM-yyyy" /></td>
                <td><asp:Button ID="btnShow" runat="server" Text="Show" OnClick="btnShow_Click" /></td>
                <td><asp:ImageButton ID="imgBtnCharts" runat="server" AlternateText="Charts"/></td>
            </tr>
        </table>
        <asp:SqlDataSource ID="ExchangeSegmentDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" EnableViewState="false"
            SelectCommand="select exchangesegment_id, exchange_shortname from master_exchangesegments order by exchange_shortname" />
        <dxwgv:ASPxGridView ID="grdExchDetails" runat="server" KeyFieldName="Equity_SeriesID"
            OnRowInserting="grdExchDetails_RowInserting" OnRowUpdating="grdExchDetails_RowUpdating">
            <Columns>
                <dxwgv:GridViewCommandColumn ShowEditButton="true" ShowNewButton="true" />
                <dxwgv:GridViewDataComboBoxColumn FieldName="Exchange_ShortName" Caption="Exchange">
                    <PropertiesComboBox DataSourceID="ExchangeSegmentDataSource" TextField="exchange_shortname" ValueField="exchangesegment_id" />
                </dxwgv:GridViewDataComboBoxColumn>
                <dxwgv:GridViewDataTextColumn FieldName="Equity_TickerSymbol" Caption="Symbol" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_TickerCode" Caption="Code" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_Series" Caption="Series" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_TradingLot" Caption="Trading Lot" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_TradingUOM" Caption="Trading UOM" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_DeliveryLot" Caption="Delivery Lot" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_DeliveryUOM" Caption="Delivery UOM" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_ListingDate" Caption="Listing Date" />
                <dxwgv:GridViewDataTextColumn FieldName="Equity_Group" Caption="Group" />
                <dxwgv:GridViewDataComboBoxColumn FieldName="active" Caption="STT">
                    <PropertiesComboBox><Items><dxe:ListEditItem Text="Yes" Value="Y" /><dxe:ListEditItem Text="No" Value="N" /></Items></PropertiesComboBox>
                </dxwgv:GridViewDataComboBoxColumn>
                <dxwgv:GridViewDataComboBoxColumn FieldName="Equity_Stamp" Caption="Stamp">
                    <PropertiesComboBox><Items><dxe:ListEditItem Text="Yes" Value="Y" /><dxe:ListEditItem Text="No" Value="N" /></Items></PropertiesComboBox>
                </dxwgv:GridViewDataComboBoxColumn>
            </Columns>
        </dxwgv:ASPxGridView>
        <dxwgv:ASPxGridView ID="grdCropActionDetails" runat="server" KeyFieldName="CorpAction_ID"
            OnRowInserting="grdCropActionDetails_RowInserting" OnRowUpdating="grdCropActionDetails_RowUpdating">
            <Columns>
                <dxwgv:GridViewCommandColumn ShowEditButton="true" ShowNewButton="true" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_Type" Caption="Type" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_RecordDate" Caption="Record Date" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_BCStart" Caption="BC Start" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_BCEnd" Caption="BC End" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_ExDate" Caption="Ex Date" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_NDStart" Caption="ND Start" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_NDEnd" Caption="ND End" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_DividendRate" Caption="Dividend Rate" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_DividendAmount" Caption="Dividend Amount" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_Ratio" Caption="Ratio" />
                <dxwgv:GridViewDataTextColumn FieldName="CorpAction_Remarks" Caption="Remarks" />
            </Columns>
        </dxwgv:ASPxGridView>
        <dxwgv:ASPxGridView ID="grdDailyStatDetails" runat="server">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="Date" Caption="Date" />
                <dxwgv:GridViewDataTextColumn FieldName="Open" Caption="Open" />
                <dxwgv:GridViewDataTextColumn FieldName="High" Caption="High" />
                <dxwgv:GridViewDataTextColumn FieldName="Low" Caption="Low" />
                <dxwgv:GridViewDataTextColumn FieldName="Close" Caption="Close" />
                <dxwgv:GridViewDataTextColumn FieldName="Volume" Caption="Volume" />
            </Columns>
        </dxwgv:ASPxGridView>
        <dxwgv:ASPxGridView ID="grdIssueCapitalDetails" runat="server">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="Date" Caption="Date" />
                <dxwgv:GridViewDataTextColumn FieldName="Shares" Caption="Shares" />
                <dxwgv:GridViewDataTextColumn FieldName="FaceValue" Caption="Face Value" />
                <dxwgv:GridViewDataTextColumn FieldName="Capital" Caption="Capital" />
            </Columns>
        </dxwgv:ASPxGridView>
        <dxwgv:ASPxGridView ID="grdIndexMember" runat="server">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="IndexName" Caption="Index" />
                <dxwgv:GridViewDataTextColumn FieldName="FromDate" Caption="From" />
                <dxwgv:GridViewDataTextColumn FieldName="Weight" Caption="Weight" />
            </Columns>
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>
