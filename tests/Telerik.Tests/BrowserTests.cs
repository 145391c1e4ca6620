/*
 * Loads the test pages in headless Chromium for a set span of script time, then checks the dumped
 * DOM for inline styles and ticker text that only the client scripts produce.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Telerik.Tests
{
	/// <summary>
	/// RadRotator.js and RadTicker.js on the HTML that the controls render, in headless Chromium.
	/// </summary>
	[Collection("host")]
	public class BrowserTests
	{
		[Fact]
		public void TheSlideshowMovesToTheSecondFrame()
		{
			// The page is given a timeout of 1000 and Chromium runs 1500 ms of script time, which
			// is longer than the timeout.
			string dom = Host.Browse("tests/Rotator.aspx?file=~/frames.xml&timeout=1000", 1500);

			Assert.Matches("id=\"Rot_frame0\" style=\"[^\"]*display: none", dom);
			Assert.DoesNotMatch("id=\"Rot_frame1\" style=\"[^\"]*display: none", dom);
		}

		[Theory]
		[InlineData("Up", "top", "Rot_frame0")]
		[InlineData("Down", "top", "Rot_frame1")]
		[InlineData("Left", "left", "Rot_frame0")]
		[InlineData("Right", "left", "Rot_frame1")]
		public void TheScrollMovesTheFramesInItsDirection(string direction, string side, string firstFrame)
		{
			string dom = Host.Browse("tests/Rotator.aspx?file=~/frames.xml&mode=" + direction, 500);

			// The container must have a negative pixel offset on the given side, and the named
			// frame must come first inside it; either a table or a div layout is accepted.
			Assert.Matches("style=\"[^\"]*" + side + ": -[1-9][0-9]*px;[^\"]*\" id=\"Rot_FrameContainer\">(<tbody><tr>)?<(div|td) id=\"" + firstFrame + "\"", dom);
		}

		[Fact]
		public void TheTickersOfAFrameTypeTheirLinesInTurn()
		{
			// The same page is loaded twice, once for 1000 ms and once for 4000 ms. At 1 s the
			// first ticker shows "ab" and the second is still empty; by 4 s both have typed, so
			// the second starts after the first.
			string first = Host.Browse("tests/Rotator.aspx?file=~/frames.xml&timeout=60000", 1000);
			string then = Host.Browse("tests/Rotator.aspx?file=~/frames.xml&timeout=60000", 4000);

			Assert.Contains("<span id=\"Rot_ctl03_T1\">ab</span>", first);
			Assert.Contains("<span id=\"Rot_ctl03_T2\"></span>", first);
			Assert.Contains("<span id=\"Rot_ctl03_T1\">cd</span>", then);
			Assert.Contains("<span id=\"Rot_ctl03_T2\">ef</span>", then);
		}
	}
}
