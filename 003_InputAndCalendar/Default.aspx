<%@ Page Language="C#" Inherits="InputAndCalendar._Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
	<title>InputAndCalendar</title>
</head>
<body>
	<form id="form1" runat="server">
		<rad:RadRotator id="Rotator1" runat="server" ContentFile="~/Rotator.xml" FrameTimeout="3000" Width="400" Height="120">
			<FrameTemplate>
				<h3><%# DataBinder.Eval(Container.DataItem, "Title") %></h3>
				<p><%# DataBinder.Eval(Container.DataItem, "Text") %></p>
				<rad:RadTicker id="News" runat="server">
					<rad:RadTickerLine>RadInput masks and validates what is typed.</rad:RadTickerLine>
					<rad:RadTickerLine>RadCalendar picks dates and ranges.</rad:RadTickerLine>
				</rad:RadTicker>
			</FrameTemplate>
		</rad:RadRotator>
	</form>
</body>
</html>
