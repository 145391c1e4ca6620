// Stand-in for aspnet_regiis.exe, the tool that lists the ASP.NET versions of a machine and maps an IIS entry to one.
// The versions are those of aspnet_regiis.versions beside it (version, tab, status, tab, a file in its own folder).
// -lv lists them; -s W3SVC/1/ROOT/<path> records, as AspNetVersion on that entry of the metabase file that the
// System.DirectoryServices stand-in keeps, the version whose file is in this program's folder.
using System;
using System.DirectoryServices;
using System.IO;
using System.Reflection;

class AspNetRegIis
{
	static int Main(string[] args)
	{
		string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		string ownVersion = null;
		foreach (string line in File.ReadAllLines(Path.Combine(folder, "aspnet_regiis.versions")))
		{
			if (line.StartsWith("#"))
				continue;
			string[] parts = line.Split('\t');
			string file = Path.Combine(folder, parts[2]);
			if (Path.GetDirectoryName(file) == folder)
				ownVersion = parts[0];
			if (args.Length == 1 && args[0] == "-lv")
				Console.WriteLine("{0}\t{1}\t{2}", parts[0], parts[1], file);
		}
		if (args.Length == 1 && args[0] == "-lv")
			return 0;
		const string site = "W3SVC/1/ROOT";
		if (args.Length != 2 || args[0] != "-s" || !args[1].StartsWith(site, StringComparison.OrdinalIgnoreCase))
		{
			Console.Error.WriteLine("aspnet_regiis.exe -lv | -s W3SVC/1/ROOT/<path>");
			return 1;
		}
		DirectoryEntry entry = new DirectoryEntry(DirectoryEntry.RootPath).Children.Find(args[1].Substring(site.Length), null);
		entry.Properties["AspNetVersion"].Value = ownVersion;
		entry.CommitChanges();
		Console.WriteLine("Set ASP.NET {0} on {1}", ownVersion, args[1]);
		return 0;
	}
}
