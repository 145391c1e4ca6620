using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

[Serializable]
public class ToolBoxInstaller
{
	public ToolBoxInstaller(ProductConfiguration config, string toolboxName)
	{
		this.config = config;

		this.telerikTabName = toolboxName;
	}

	public virtual void Install()
	{
		try
		{
			// Keeps prompting until no devenv.exe process is found; choosing Cancel leaves the
			// toolbox untouched and writes no log entry.
			while (VStudioRunning())
			{
				DialogResult result = MessageBox.Show("Cannot install the control to the Microsoft Visual Studio.NET toolbox while it is running.  \n\nPlease close all running instances and click Retry.  \nClick Cancel if you do not want the control installed to the toolbox.", "Toolbox installation: running Visual Studio.NET detected", MessageBoxButtons.RetryCancel);

				if (result == DialogResult.Cancel)
				{
					return;
				}
			}

			AddToToolBox();

		}
		catch (Exception error)
		{
			Log("INSTALL", error);
		}
	}


	/// <summary>
	/// Uses late-bound WMI calls to count devenv.exe processes; any failure in the query yields
	/// false, so installation proceeds.
	/// </summary>
	private bool VStudioRunning()
	{
		bool running = false;
		try
		{
			Object oWMI = Microsoft.JScript.GlobalObject.GetObject("winmgmts:{impersonationLevel=impersonate,authenticationLevel=pktPrivacy}!root/cimv2", Microsoft.JScript.Missing.Value);

			Object dteQueryCollection = oWMI.GetType().InvokeMember("ExecQuery", BindingFlags.InvokeMethod, null, oWMI, new object[] { "Select * from Win32_Process Where Name = 'devenv.exe'" });

			object count = dteQueryCollection.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, dteQueryCollection, null);

			// Count comes back as an untyped object, so it is converted to a number before the
			// comparison.
			running = (Convert.ToDouble(count) > 0);
		}
		catch (Exception)
		{
		}

		return running;
	}

	private void AddToToolBox()
	{
		ToolBox toolBox = null;

		try
		{
			toolBox = new ToolBox(telerikTabName);

			// The try block wraps the whole loop, so one product's failure skips every product
			// after it.
			for (int i = 0; i < config.Products.Count; i++)
			{
				ProductInfo info = (ProductInfo)config.Products[i];

				toolBox.purgeControls(info.Controls);

				// For example, TargetDir "C:\App" and AssemblyPath "bin\X.dll" give
				// "C:\App\bin\X.dll"; a rooted AssemblyPath is returned unchanged by Path.Combine.
				string path = Path.Combine(this.config.TargetDir, info.AssemblyPath);

				toolBox.addControl(info.Assembly, path);
			}
		}
		catch (Exception error)
		{
			Log("AddToToolBox", error);
		}
		finally
		{
			// Runs on success or failure; toolBox is still null if its constructor threw.
			CleanUp(toolBox);
		}
	}

	private void Log(string sender, Exception error)
	{
		// Opened in append mode, so entries from earlier runs are kept.
		StreamWriter sw = new StreamWriter(Path.Combine(this.config.TargetDir, "ToolBoxInstaller_log.txt"), true);
		sw.WriteLine(sender + ": " + error.Message);
		sw.WriteLine(sender + ": " + error.StackTrace);
		sw.Close();
	}

	public virtual void Uninstall(System.Collections.IDictionary stateSaver)
	{
		try
		{
			RemoveFromToolBox();
		}
		catch (Exception error)
		{
			Log("UNINSTALL", error);
		}
	}

	private void RemoveFromToolBox()
	{
		ToolBox toolBox = null;
		try
		{
			toolBox = new ToolBox(telerikTabName);

			for (int i = 0; i < config.Products.Count; i++)
			{
				ProductInfo info = (ProductInfo)config.Products[i];
				toolBox.purgeControls(info.Controls);
			}

			// The tab is cleared only after every product's controls have been purged.
			toolBox.clearTab();
		}
		catch (Exception error)
		{
			Log("RemoveFromToolBox", error);
		}
		finally
		{
			CleanUp(toolBox);
		}
	}

	private void CleanUp(ToolBox toolBox)
	{
		if (toolBox != null)
			toolBox.cleanUp();
	}

	private ProductConfiguration config;

	private string telerikTabName;
}
