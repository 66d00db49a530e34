<%@ Page Language="C#" AutoEventWireup="true" CodeFile="MF_frmUserProfile.aspx.cs" Inherits="MF_frmUserProfile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>User Profile</title>
    <style type="text/css">
        .noDisplay { display: none; }
    </style>
    <script type="text/javascript">
        function showModalPopup(strTitle, strMessage, objWindow, bModal, strMode) {
            alert(strTitle + ': ' + strMessage);
            if (strMode == '1') {
                objWindow.location.href = objWindow.location.pathname;
            }
        }

        function DelScheme(strSchemeCode, strExchangeCode) {
            return confirm('Remove scheme ' + strSchemeCode + ' (' + strExchangeCode + ') from the profile?');
        }

        function AddScheme() {
            var txtCode = document.getElementById('txtSchemeCode');
            var hdnSchemes = document.getElementById('hdnSchemes');
            var objRows = document.getElementById('gvSchemelst').rows;
            var objList = hdnSchemes.value == '' ? [] : hdnSchemes.value.split('|');
            var nCount = objList.length;
            for (var i = 1; i < objRows.length; i++) {
                if (objRows[i].style.display != 'none') nCount++;
            }
            if (txtCode.value.trim() != '' && nCount < parseInt(document.getElementById('hdnMaxSchemes').value)) {
                objList.push(txtCode.value.trim());
                hdnSchemes.value = objList.join('|');
                document.getElementById('spnAddedSchemes').textContent = objList.join(', ');
            }
            txtCode.value = '';
            return false;
        }

        window.onload = function () { document.getElementById('hdnSchemes').value = ''; };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:HiddenField ID="hidBackMenuId" runat="server" />
        <asp:HiddenField ID="hdExchangeAllowed" runat="server" />
        <asp:HiddenField ID="hdnMode" runat="server" />
        <asp:HiddenField ID="hdnProfileId" runat="server" />
        <asp:HiddenField ID="hdnOldProfileName" runat="server" />
        <asp:HiddenField ID="hdnMaxSchemes" runat="server" />
        <asp:HiddenField ID="hdnSchemes" runat="server" />
        <h2>User Profile</h2>
        <asp:Label ID="lblProfileStatus" runat="server" />
        <div id="divMain" runat="server">
            <asp:Button ID="btnCreateNew" runat="server" Text="Create New" OnClick="btnCreateNew_Click" />
            <asp:GridView ID="gvProfileList" runat="server" AutoGenerateColumns="false"
                OnRowCommand="gvProfileList_RowCommand" OnRowDataBound="gvProfileList_RowDataBound">
                <Columns>
                    <asp:TemplateField HeaderText="Profile Name">
                        <ItemTemplate><asp:LinkButton ID="lnkbtnView" runat="server" /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="isDefault" HeaderText="Default" />
                    <asp:BoundField DataField="IsSystemProfile" HeaderText="System Profile" />
                    <asp:TemplateField HeaderText="Action">
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkbtnEdit" runat="server" Text="Edit" />
                            <asp:LinkButton ID="lnkbtnDelete" runat="server" Text="Delete" />
                        </ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
        </div>
        <div id="divAddProfile" runat="server">
            Profile Name <asp:TextBox ID="txtProfileName" runat="server" MaxLength="100" />
            <asp:CheckBox ID="chkDefault" runat="server" Text="Default" />
            <asp:CheckBox ID="chkIsSystemProfile" runat="server" Text="System Profile" Visible="false" />
            <br />
            Scheme Code <input type="text" id="txtSchemeCode" />
            <asp:Button ID="btnAddScheme" runat="server" Text="Add Scheme" OnClientClick="return AddScheme();" />
            <span id="spnAddedSchemes"></span>
            <asp:GridView ID="gvSchemelst" runat="server" AutoGenerateColumns="true"
                OnRowCommand="gvSchemelst_RowCommand" OnRowDataBound="gvSchemelst_RowDataBound">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate><asp:ImageButton ID="lnkDel" runat="server" AlternateText="Remove" /></ItemTemplate>
                    </asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
        </div>
    </form>
</body>
</html>
