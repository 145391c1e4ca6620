<%@ Page Language="C#" %>
<%@ Register TagPrefix="rad" Namespace="Telerik.WebControls" Assembly="RadRotator.Net2" %>
<html>
<body>
	<form id="form1" runat="server">
		<asp:ScriptManager id="Manager" runat="server" />
		<asp:UpdatePanel id="Panel" runat="server">
			<ContentTemplate>
				<rad:RadRotator id="Rot" runat="server" ContentFile="~/frames.xml">
					<FrameTemplate><b><%# DataBinder.Eval(Container.DataItem, "Title") %></b></FrameTemplate>
				</rad:RadRotator>
				<asp:Button id="Refresh" runat="server" Text="Refresh" />
			</ContentTemplate>
		</asp:UpdatePanel>
	</form>
</body>
</html>
