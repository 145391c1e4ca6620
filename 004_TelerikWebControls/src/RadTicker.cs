/*
 * A ticker control collects its lines from markup: the builder below maps child tags to
 * RadTickerLine, and AddParsedSubObject keeps only those objects. When rendered, it writes its
 * script include, an empty span carrying its client ID, and then an init script. That script
 * creates the client RadTicker object, pushes each line's escaped text in markup order, and sets
 * the end code as a string literal.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web.UI;

namespace Telerik.WebControls
{
	/// <summary>
	/// A ticker placed in a RadRotator frame: it types its RadTickerLine items one character at a time, one line after the other.
	/// </summary>
	[ParseChildren(false)]
	[ControlBuilder(typeof(RadTickerBuilder))]
	[ToolboxData("<{0}:RadTicker runat=\"server\"></{0}:RadTicker>")]
	public class RadTicker : Telerik.RadRotatorUtils.RadControl
	{
		#region Fields

		/// <summary>
		/// Filled only by AddParsedSubObject while the markup is parsed; it is not stored in
		/// ViewState.
		/// </summary>
		private ArrayList _lines = new ArrayList();

		#endregion

		#region Properties

		/// <summary>
		/// The client code to run after the last line has been typed.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue("")]
		[Description("The client code to run after the last line has been typed.")]
		public string OnTickerEndCode
		{
			get
			{
				// Absent from ViewState means an empty string, matching the DefaultValue
				// attribute.
				object obj = ViewState["OnTickerEndCode"];
				return((obj == null) ? String.Empty : (string)obj);
			}
			set
			{
				ViewState["OnTickerEndCode"] = value;
			}
		}

		#endregion

		#region Overriden Methods

		protected override void AddParsedSubObject(Object obj)
		{
			// The base method is not called, so other parsed content, such as literal text between
			// the lines, is dropped instead of being added as child controls.
			if (obj is RadTickerLine)
				_lines.Add(obj);
		}

		protected internal override string[] JavaScriptFiles
		{
			get
			{
				return new string[] {"RadTicker.js"};
			}
		}

		protected internal override string InitScript
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// With ClientID "Rot_ctl03_T1" this emits window["Rot_ctl03_T1"] = new
				// RadTicker('Rot_ctl03_T1');, which the following statements then extend.
				sb.AppendFormat("window[\"{0}\"] = new RadTicker('{0}');", this.ClientID);
				foreach (RadTickerLine line in _lines)
					sb.AppendFormat("window[\"{0}\"].Lines.push('{1}');", this.ClientID, EscapeScriptString(line.Text));
				sb.AppendFormat("window[\"{0}\"].OnTickerEndCode = '{1}';", this.ClientID, EscapeScriptString(this.OnTickerEndCode));
				return sb.ToString();
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			this.RenderScriptFile(writer, "RadTicker.js", "RadTicker.js");
			writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
			writer.RenderBeginTag(HtmlTextWriterTag.Span);
			writer.RenderEndTag();
			RenderScript(writer, this.InitScript);
		}

		#endregion

		/// <summary>
		/// Backslashes are doubled first, so the backslashes added before quotes are not doubled
		/// again. CR is dropped and LF becomes a space, which keeps the literal on one line.
		/// "&lt;/" becomes "&lt;\/", so text such as "x&lt;/b&gt;" cannot close the script element.
		/// </summary>
		private static string EscapeScriptString(string text)
		{
			return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "").Replace("\n", " ").Replace("</", "<\\/");
		}
	}

	/// <summary>
	/// Parses the RadTickerLine elements inside a RadTicker.
	/// </summary>
	public class RadTickerBuilder : ControlBuilder
	{
		public override Type GetChildControlType(string tagName, IDictionary attribs)
		{
			// The match is case-insensitive and on the end of the tag, so a prefixed tag such as
			// "rad:RadTickerLine" also matches; any other tag gets no type from this builder.
			if (tagName.ToLower().EndsWith("radtickerline"))
				return typeof(RadTickerLine);
			return null;
		}
	}
}
