/*
 * Xunit collection fixture shared by every class in the "host" collection. The constructor starts
 * the site with start.sh unless it already answers, then polls it up to 60 times at 500 ms
 * intervals. Dispose runs stop.sh only if this fixture started the site. The static helpers fetch
 * or post pages, collect hidden form fields, dump a page's DOM through headless Chromium, and run
 * processes that must exit with code 0.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Telerik.Tests
{
	/// <summary>
	/// The site and the tests' pages served by the README's start command (fastcgi-mono-server4 behind nginx).
	/// </summary>
	public class Host : IDisposable
	{
		public const string Url = "http://127.0.0.1:8087/";
		/// <summary>
		/// Climbs from the test binary folder to the first folder holding start.sh.
		/// </summary>
		public static readonly string Root = FindRoot();
		private bool started;

		public Host()
		{
			// A site that already answers is reused and, with started left false, is not stopped
			// afterwards.
			if (Answers())
				return;
			Run("sh", "start.sh", Root);
			started = true;
			// After 30 s the constructor returns even if the site never answered; later requests
			// then fail in the tests.
			for (int i = 0; i < 60 && !Answers(); i++)
				Thread.Sleep(500);
		}

		public void Dispose()
		{
			if (started)
				Run("sh", "stop.sh", Root);
		}

		private static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// The trailing slash is trimmed so that GetDirectoryName moves up one folder: "/a/b/"
			// becomes "/a/b", then "/a".
			while (!File.Exists(Path.Combine(dir, "start.sh")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}

		private static bool Answers()
		{
			try
			{
				// Any WebException, whether a refused connection or an error status, counts as not
				// answering.
				new WebClient().DownloadString(Url + "tests/frames.xml");
				return true;
			}
			catch (WebException)
			{
				return false;
			}
		}

		/// <summary>The response body, of an error page too.</summary>
		public static string Request(string path, NameValueCollection form = null, string ajax = null)
		{
			WebClient client = new WebClient();
			if (ajax != null)
				client.Headers["X-MicrosoftAjax"] = ajax;
			try
			{
				// With a form, the values are POSTed URL-encoded and the reply is decoded as
				// UTF-8.
				return form == null ? client.DownloadString(Url + path) : Encoding.UTF8.GetString(client.UploadValues(Url + path, form));
			}
			catch (WebException e)
			{
				// An error status still yields its body, so tests can assert on the text of error
				// pages.
				return new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
			}
		}

		/// <summary>The hidden fields of a page's form, to post it back.</summary>
		public static NameValueCollection Form(string html)
		{
			NameValueCollection form = new NameValueCollection();
			// The pattern needs the attributes in exactly the order type, name, id, value.
			foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				form[m.Groups[1].Value] = m.Groups[2].Value;
			return form;
		}

		/// <summary>The page's DOM after the given milliseconds of its scripts' time in headless Chromium.</summary>
		public static string Browse(string path, int milliseconds)
		{
			// A new profile per call, so no cache or cookies carry over from one browse to the
			// next.
			string profile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			// --virtual-time-budget lets the page's timers run that many milliseconds of virtual
			// time before the DOM is dumped.
			return Run("chromium", "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking " +
				"--disable-component-update --disable-sync --user-data-dir=" + profile + " --virtual-time-budget=" + milliseconds + " --dump-dom " + Url + path, Root);
		}

		public static string Run(string file, string arguments, string folder, string metabase = null)
		{
			ProcessStartInfo start = new ProcessStartInfo(file, arguments);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.WorkingDirectory = folder;
			// Selects the metabase file that System.DirectoryServices reads and writes in the
			// child process.
			if (metabase != null)
				start.EnvironmentVariables["METABASE_FILE"] = metabase;
			using (Process process = Process.Start(start))
			{
				// Output is read to the end before WaitForExit, so a full pipe cannot block the
				// child.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new Exception(file + " " + arguments + " exited with " + process.ExitCode + ": " + output);
				return output;
			}
		}
	}

	[CollectionDefinition("host")]
	public class HostCollection : ICollectionFixture<Host>
	{
	}
}
