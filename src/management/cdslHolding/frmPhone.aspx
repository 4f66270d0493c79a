<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmPhone.aspx.cs" Inherits="management_cdslHolding_frmPhone" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Phone</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
