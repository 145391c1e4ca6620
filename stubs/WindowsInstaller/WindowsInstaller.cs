// Stand-in for Windows Installer, which runs a setup's custom actions: it loads the given assembly and, for each
// [RunInstaller(true)] Installer in it, sets Context with the setup's parameters (given as Name=value arguments) and
// calls Install or Uninstall. Mono's installutil cannot do this part: it leaves Context unset and calls Install for /u.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

class WindowsInstaller
{
	static int Main(string[] args)
	{
		if (args.Length < 2 || (args[0] != "/install" && args[0] != "/uninstall"))
		{
			Console.Error.WriteLine("WindowsInstaller.exe (/install|/uninstall) Assembly.exe [Name=value ...]");
			return 1;
		}
		foreach (Type type in Assembly.LoadFrom(args[1]).GetTypes())
		{
			RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
			if (run == null || !run.RunInstaller || !typeof(Installer).IsAssignableFrom(type))
				continue;
			Installer installer = (Installer)Activator.CreateInstance(type);
			// Mono's InstallContext(string, string[]) keeps a leading "/" in keys and lowercases values
			installer.Context = new InstallContext();
			for (int i = 2; i < args.Length; i++)
			{
				int equals = args[i].IndexOf('=');
				installer.Context.Parameters[args[i].Substring(0, equals)] = args[i].Substring(equals + 1);
			}
			if (args[0] == "/install")
				installer.Install(new Hashtable());
			else
				installer.Uninstall(new Hashtable());
			Console.WriteLine("{0}: {1} done", type.FullName, args[0].Substring(1));
		}
		return 0;
	}
}
