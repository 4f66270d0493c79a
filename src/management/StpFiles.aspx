<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StpFiles.aspx.cs" Inherits="management_StpFiles" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>STP Files</title>
    <script type="text/javascript">
        function SignOff() { window.location.href = '../Login.aspx'; }
        function show(id, visible) { document.getElementById(id).style.display = visible ? '' : 'none'; }
        function Page_Load() { show('divGrid', false); show('divDownload', false); ClientChoice(); }
        function ClientChoice() { show('divSelection', document.getElementById('rdClientSelected').checked); }
        function dispaly() { show('divGrid', true); show('divDownload', false); }
        function dispalycreate() { show('divGrid', true); show('divDownload', true); }
        function NORECORD() { show('divGrid', false); alert('No Record Found'); }
        function AddClient() {
            var id = document.getElementById('txtSelectionID').value;
            if (id == '') return;
            document.getElementById('lstSlection').options.add(new Option(id, id));
            document.getElementById('txtSelectionID').value = '';
        }
        function ChosenClients() {
            var list = document.getElementById('lstSlection'), ids = [];
            for (var i = 0; i < list.options.length; i++) ids.push("'" + list.options[i].value.replace(/'/g, "''") + "'");
            document.getElementById('clientid').value = ids.join(',');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="clientid" runat="server" />
        Format:
        <asp:DropDownList ID="ddlType" runat="server">
            <asp:ListItem Value="0" Text="FT-ISO15022" />
            <asp:ListItem Value="1" Text="NSEiT" />
            <asp:ListItem Value="2" Text="STeADY" />
        </asp:DropDownList>
        <asp:RadioButton ID="rdClientAll" runat="server" GroupName="rdClient" Text="All clients" Checked="true" onclick="ClientChoice()" />
        <asp:RadioButton ID="rdClientSelected" runat="server" GroupName="rdClient" Text="Selected clients" onclick="ClientChoice()" />
        <div id="divSelection">
            <asp:DropDownList ID="cmbsearchOption" runat="server"><asp:ListItem Value="Clients" Text="Client ID" /></asp:DropDownList>
            <asp:TextBox ID="txtSelectionID" runat="server" />
            <asp:TextBox ID="txtSelectionID_hidden" runat="server" style="display:none" />
            <input type="button" value="Add" onclick="AddClient()" />
            <asp:ListBox ID="lstSlection" runat="server" />
        </div>
        <asp:Button ID="btnshow" runat="server" Text="Show" OnClientClick="ChosenClients()" OnClick="btnshow_Click" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <div id="divGrid">
                    <asp:GridView ID="grdcontract" runat="server" AutoGenerateColumns="false">
                        <Columns>
                            <asp:TemplateField HeaderText="Select">
                                <ItemTemplate>
                                    <asp:CheckBox ID="chkSelect" runat="server" />
                                    <asp:Label ID="lblcustomerid" runat="server" Text='<%# Eval("ContractNotes_CustomerID") %>' style="display:none" />
                                </ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Contract Note">
                                <ItemTemplate><asp:Label ID="lblContractNotes_Number" runat="server" Text='<%# Eval("ContractNotes_Number") %>' /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:BoundField DataField="CLIENTNAME" HeaderText="Client" />
                            <asp:BoundField DataField="UCC" HeaderText="UCC" />
                            <asp:BoundField DataField="StpGenerateDateTime" HeaderText="Generated" />
                            <asp:TemplateField HeaderText="STP Type">
                                <ItemTemplate><asp:Label ID="lblStpType" runat="server" Text='<%# Eval("StpGenerateDateTime") is DBNull ? "" : Eval("StpType") %>' /></ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                    <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="btnGenerate_Click" />
                </div>
            </ContentTemplate>
            <Triggers><asp:AsyncPostBackTrigger ControlID="btnshow" /></Triggers>
        </asp:UpdatePanel>
        <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
            <ProgressTemplate>Please wait...</ProgressTemplate>
        </asp:UpdateProgress>
        <div id="divDownload">
            <asp:Button ID="btndownload" runat="server" Text="Download" OnClick="btndownload_Click" />
        </div>
    </form>
</body>
</html>
