/*
 * Requests test pages and the site's own page over HTTP and asserts on the returned HTML, on
 * postback results, on partial-postback deltas, and on the script resources those pages reference.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Telerik.RadRotatorUtils;
using Xunit;

namespace Telerik.Tests
{
	/// <summary>
	/// RadRotator on pages processed by Mono's ASP.NET through the started host.
	/// </summary>
	[Collection("host")]
	public class RotatorTests
	{
		/// <summary>
		/// The content file is given both as an application-relative path and as an absolute URL.
		/// </summary>
		[Theory]
		[InlineData("~/frames.xml")]
		[InlineData(Host.Url + "tests/frames.xml")]
		public void ContentFileFramesBindTheTemplateAndRaiseItemDataBound(string file)
		{
			string html = Host.Request("tests/Rotator.aspx?file=" + file);

			Assert.Contains("<b>File 0</b>", html);
			Assert.Contains("<b>File 1</b>", html);
			// The page writes one "bound n;" per ItemDataBound, in frame order.
			Assert.Contains("bound 0;bound 1;", html);
		}

		/// <summary>
		/// A dataset with member Second binds that table; without a member it binds the first
		/// table, "First". A table source binds Second, and a list ends at "List 1".
		/// </summary>
		[Theory]
		[InlineData("source=dataset&member=Second", "Second 2")]
		[InlineData("source=dataset", "First 2")]
		[InlineData("source=table", "Second 2")]
		[InlineData("source=list", "List 1")]
		public void DataSourceFramesBindAfterDataBind(string query, string lastFrame)
		{
			string html = Host.Request("tests/Rotator.aspx?" + query);

			Assert.Contains("<b>" + lastFrame + "</b>", html);
			Assert.Contains("bound 1;", html);
		}

		[Fact]
		public void AWrongDataMemberADataSourceOfAnotherKindOrNoFramesAreErrors()
		{
			Assert.Contains("Missing DataMember Wrong", Host.Request("tests/Rotator.aspx?source=dataset&member=Wrong"));
			// Assigning an int fails in the setter itself, with no page involved.
			Assert.Throws<ArgumentException>(() => new Telerik.WebControls.RadRotator().DataSource = 5);
			Assert.Contains("RadRotator: You have not specified a template OR there is problem with your databinding expression", Host.Request("tests/Rotator.aspx"));
		}

		[Fact]
		public void AFrameClickPostsBackItemClickedWithThatFrame()
		{
			string page = "tests/Rotator.aspx?source=dataset&member=Second";
			string html = Host.Request(page);
			// The frame's click script appears HTML-encoded, with &#39; for each quote.
			Assert.Contains("__doPostBack(&#39;Rot&#39;,&#39;Rot_Rot_frame1&#39;)", html);
			var form = Host.Form(html);
			// Setting these two fields reproduces what __doPostBack would post.
			form["__EVENTTARGET"] = "Rot";
			form["__EVENTARGUMENT"] = "Rot_Rot_frame1";

			html = Host.Request(page, form);

			// Frame 1 was reported as clicked, and the frames were rebuilt from the same data on
			// postback.
			Assert.Contains("clicked 1;", html);
			Assert.Contains("<b>Second 0</b>", html);
			Assert.Contains("<b>Second 2</b>", html);
		}

		[Fact]
		public void ScriptsComeFromTheRadControlsFolderOrAMessageSaysItIsMissing()
		{
			// A folder named by the control's version formatted with "$m_$n_$b" is created under
			// the site, so the page with embedded=false finds its scripts there.
			string folder = Path.Combine(Host.Root, "tests/site/TestControls/Rotator/Scripts/" + RadControl.Version.ToString("$m_$n_$b"));
			Directory.CreateDirectory(folder);
			try
			{
				string html = Host.Request("tests/Rotator.aspx?file=~/frames.xml&embedded=false");
				Assert.Contains("src=\"/tests/TestControls/Rotator/Scripts/" + RadControl.Version.ToString("$m_$n_$b") + "/RadRotator.js\"", html);
				Assert.Contains("<b>File 0</b>", html);
			}
			finally
			{
				// Removed in finally, so the folder cannot remain for other tests.
				Directory.Delete(Path.Combine(Host.Root, "tests/site/TestControls"), true);
			}

			// dir points at an absent folder, so a red message replaces the frames.
			string missing = Host.Request("tests/Rotator.aspx?file=~/frames.xml&embedded=false&dir=~/Missing/");
			Assert.Contains("color:red\">RadRotator v", missing);
			Assert.Contains("You have not copied the RadControls folder", missing);
			Assert.DoesNotContain("<b>File 0</b>", missing);
		}

		[Fact]
		public void APartialPostbackRegistersTheScriptAndTheClientObjectThroughTheScriptManager()
		{
			var form = Host.Form(Host.Request("tests/UpdatePanel.aspx"));
			// "Panel|Refresh" names the UpdatePanel and the button that triggers it; together with
			// __ASYNCPOST and the header, this makes the page answer with a pipe-delimited delta.
			form["Manager"] = "Panel|Refresh";
			form["__ASYNCPOST"] = "true";
			form["Refresh"] = "Refresh";

			string delta = Host.Request("tests/UpdatePanel.aspx", form, "Delta=true");

			Assert.Contains("|scriptStartupBlock|ScriptContentNoTags|window[\"Rot\"] = new RadRotator('Rot',1);", delta);
			bool served = false;
			// Every ScriptPath in the delta is requested with &amp; decoded, and at least one of
			// them must hold the rotator script.
			foreach (Match m in Regex.Matches(delta, @"\|scriptBlock\|ScriptPath\|/([^|]+)"))
				served |= Host.Request(m.Groups[1].Value.Replace("&amp;", "&")).Contains("function RadRotator(");
			Assert.True(served);
		}

		[Fact]
		public void TheSiteShowsItsRotatorWithTheContentFileAndServesItsScripts()
		{
			string html = Host.Request("Default.aspx");

			Assert.Contains("<h3>RadInput</h3>", html);
			Assert.Contains("<h3>RadDatePicker</h3>", html);
			Assert.Contains("Lines.push('RadCalendar picks dates and ranges.')", html);
			// The first two WebResource.axd scripts on the page are expected to be the rotator
			// script and then the ticker script.
			MatchCollection scripts = Regex.Matches(html, "src=\"/(WebResource.axd[^\"]+)\"");
			Assert.Contains("function RadRotator(", Host.Request(scripts[0].Groups[1].Value.Replace("&amp;", "&")));
			Assert.Contains("function RadTicker(", Host.Request(scripts[1].Groups[1].Value.Replace("&amp;", "&")));
		}
	}
}
