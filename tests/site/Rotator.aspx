<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Register TagPrefix="rad" Namespace="Telerik.WebControls" Assembly="RadRotator.Net2" %>
<script runat="server">
// A RadRotator set up from the query string: file=, source=dataset|table|list and member=, mode=, timeout=, embedded=, dir=
int bound;

void Page_Load(object sender, EventArgs e)
{
	string mode = Request["mode"];
	if (mode != null && mode != "Slideshow")
	{
		Rot.TransitionType = RadRotator.RotatorTransitionType.Scroll;
		Rot.ScrollDirection = (RadRotator.RotatorScrollDirection)Enum.Parse(typeof(RadRotator.RotatorScrollDirection), mode);
	}
	if (Request["timeout"] != null)
		Rot.FrameTimeout = int.Parse(Request["timeout"]);
	if (Request["embedded"] != null)
		Rot.UseEmbeddedScripts = bool.Parse(Request["embedded"]);
	if (Request["dir"] != null)
		Rot.RadControlsDir = Request["dir"];
	if (Request["file"] != null)
		Rot.ContentFile = Request["file"];
	if (Request["source"] != null && !IsPostBack)
	{
		DataSet ds = new DataSet();
		foreach (string table in new string[] {"First", "Second"})
		{
			DataTable t = ds.Tables.Add(table);
			t.Columns.Add("Title");
			for (int i = 0; i < 3; i++)
				t.Rows.Add(table + " " + i);
		}
		if (Request["source"] == "dataset")
			Rot.DataSource = ds;
		else if (Request["source"] == "table")
			Rot.DataSource = ds.Tables["Second"];
		else
			Rot.DataSource = new string[] {"List 0", "List 1"};
		Rot.DataMember = Request["member"];
		Rot.DataBind();
	}
}

void Bound(object sender, RadRotatorItemEventArgs e)
{
	bound++;
	Log.Text += "bound " + e.Item.ItemIndex + ";";
}

void Clicked(object sender, RadRotatorClickEventArgs e)
{
	Log.Text += "clicked " + e.Item.ItemIndex + ";";
}
</script>
<html>
<body>
	<form id="form1" runat="server">
		<rad:RadRotator id="Rot" runat="server" AutoPostBack="true" OnItemDataBound="Bound" OnItemClicked="Clicked" Width="300" Height="100" FrameTimeout="1000">
			<FrameTemplate>
				<b><%# Container.DataItem is string ? Container.DataItem : DataBinder.Eval(Container.DataItem, "Title") %></b>
				<rad:RadTicker id="T1" runat="server"><rad:RadTickerLine>ab</rad:RadTickerLine><rad:RadTickerLine>cd</rad:RadTickerLine></rad:RadTicker>
				<rad:RadTicker id="T2" runat="server"><rad:RadTickerLine>ef</rad:RadTickerLine></rad:RadTicker>
			</FrameTemplate>
		</rad:RadRotator>
		<asp:Literal id="Log" runat="server" />
	</form>
</body>
</html>
