/*
 * Installs or removes toolbox entries in a freshly started DTE instance, driven by command-line
 * arguments and the product list. Main registers the installer as a COM message filter, Init
 * starts the IDE and opens a throwaway project in a temp directory, and then Install or Uninstall
 * runs. Both paths build a ToolBoxVS2005 over Dte and purge each product's listed controls.
 * Install then adds each assembly, while Uninstall drops an emptied tab. CleanUp closes the
 * solution and deletes the temp directory, and errors are appended to a log file in the target
 * directory rather than rethrown.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using EnvDTE;

#region class ToolBoxInstaller
internal class ToolBoxInstaller : Telerik.Installation.IMessageFilter
{				
	public EnvDTE.DTE Dte;
	public string telerikTabName;
	ProductConfiguration config;
	/// <summary>
	/// Set by Init and read by CleanUp, so Init must run before any add or remove pass.
	/// </summary>
	static string tempDir;

	#region IMessageFilter members

	/// <summary>
	/// Registering a filter on this single-threaded apartment thread lets COM route rejected calls
	/// to RetryRejectedCall; passing null, as Revoke does, unregisters it.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("ole32.dll")]
	private static extern int CoRegisterMessageFilter(Telerik.Installation.IMessageFilter newFilter, out Telerik.Installation.IMessageFilter oldFilter);
	#endregion

	#region constructor
	ToolBoxInstaller(ProductConfiguration config, string toolboxName)
	{	        		
		this.config = config;
		this.telerikTabName = toolboxName;
	}
	#endregion

	#region Install
	public void Install()
	{ 		
		try
		{		
			// Loops until no other instance is detected or the user picks Cancel, which returns
			// without touching the toolbox.
			while(VStudioRunning())
			{
				DialogResult res = MessageBox.Show("Cannot install the control to the Microsoft Visual Studio.NET toolbox while it is running.  \n\nPlease close all running instances and click Retry.  \nClick Cancel if you do not want the control installed to the toolbox.", "Toolbox installation: running Visual Studio.NET detected", MessageBoxButtons.RetryCancel);

				if(res == DialogResult.Cancel)
					return;	
			}
						
			AddToToolBox();
		}
		catch (Exception e)
		{
			Log("INSTALL", e);
		}
	}
	#endregion

	#region unistall
	public void Uninstall(System.Collections.IDictionary stateSaver)
	{				
		try
		{  
			RemoveFromToolBox();
		}
		catch (Exception e)
		{
			Log("UNINSTALL", e);
		}
	}
	#endregion

	/// <summary>
	/// Runs from finally blocks even when the ToolBoxVS2005 constructor failed, so toolBox can be
	/// null; the temp project directory is deleted either way.
	/// </summary>
	void CleanUp(ToolBoxVS2005 toolBox)
	{
		if(toolBox != null)
			toolBox.cleanUp();
		Directory.Delete(tempDir, true);
	}

	void AddToToolBox()
	{
		ToolBoxVS2005 toolBox = null;
		try
		{
			toolBox = new ToolBoxVS2005(this.Dte, this.telerikTabName);
		
			for (int i = 0; i < config.Products.Count; i++)
			{
				ProductInfo product = (ProductInfo) this.config.Products[i];
				// Entries named in the product's control list are removed first, then the assembly
				// is added from TargetDir joined with its relative path.
				toolBox.purgeControls(product.Controls);

				// For example, TargetDir C:\App and AssemblyPath bin\X.dll give C:\App\bin\X.dll.
				string location = Path.Combine(config.TargetDir, product.AssemblyPath);
				toolBox.addControl(product.Assembly, location);
			}

		}
		catch(Exception e)
		{
			Log("AddToToolBox", e);
		}
		finally
		{
			CleanUp(toolBox);
		}
	}

	void RemoveFromToolBox()
	{
		ToolBoxVS2005 toolBox = null;

		try
		{
			toolBox = new ToolBoxVS2005(this.Dte, this.telerikTabName);

			for (int i = 0; i < config.Products.Count; i++)
			{
				ProductInfo product = (ProductInfo) config.Products[i];
				toolBox.purgeControls(product.Controls);
			}
			
			// Runs after every product has been purged, so clearTab sees the tab's final item
			// count.
			toolBox.clearTab();
		}
		catch (Exception e)
		{
			Log("RemoveFromToolBox", e);
		}
		finally
		{
			CleanUp(toolBox);
		}
	}	

	/// <summary>
	/// GetActiveObject returns the registered instance for DTEVersion. Any result other than this
	/// installer's own Dte counts as running, and a throw, when nothing is registered, counts as
	/// not running.
	/// </summary>
	bool VStudioRunning()  
	{
		bool running = false;
		try
		{
			if(System.Runtime.InteropServices.Marshal.GetActiveObject(DTEVersion) != Dte)
				running = true;
		}
		catch (Exception)  
		{}
		return running;
	}

	/// <summary>
	/// Creates a new IDE instance from the ProgID rather than attaching to a running one, and opens
	/// a C# WindowsApplication project under a random temp directory; that solution stays open
	/// until CleanUp closes it.
	/// </summary>
	static DTE Init()
	{
		Type oDteType = Type.GetTypeFromProgID(DTEVersion);
		DTE dte = (DTE)Activator.CreateInstance(oDteType, true);
			

		// GetTempPath ends with a separator, so String.Format yields a direct child of the temp
		// folder, named after the random name without its extension.
		string tempName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
		tempDir = String.Format("{0}{1}", Path.GetTempPath(), tempName);
			
		EnvDTE80.Solution2 soln = dte.Solution as EnvDTE80.Solution2;
		string projectTemplate = soln.GetProjectTemplate("WindowsApplication.zip", "CSharp");

		// Create the project in the temp directory				
		soln.AddFromTemplate(projectTemplate, tempDir, "dummyproj", false);
			
		return dte;
	}

	public void Revoke()
	{
		Telerik.Installation.IMessageFilter oldFilter;
		// Passing null unregisters the filter that Main installed.
		CoRegisterMessageFilter(null, out oldFilter);
	}

	void Log(string sender, Exception error) 
	{
		// Opens in append mode, so entries from install, uninstall and Main accumulate across
		// runs.
		using (StreamWriter sw = new StreamWriter(Path.Combine(config.TargetDir, "ToolBoxInstallerVS2005_log.txt"), true))
		{
			sw.WriteLine(sender + ": " + error.Message);
			sw.WriteLine(sender + ": " + error.StackTrace);
		}
	} 
	#region IMessageFilter implementation
	/// <summary>
	/// Returning 0 accepts every incoming call.
	/// </summary>
	public int HandleInComingCall( 
		int dwCallType,
		IntPtr hTaskCaller,
		int dwTickCount,
		IntPtr lpInterfaceInfo )
	{
		return 0;
	}

	public int RetryRejectedCall( 
		IntPtr hTaskCallee,
		int dwTickCount,
		int dwRejectType )
	{
		// Under the COM message-filter contract, a return of 200 asks COM to retry the rejected
		// call after 200 ms and -1 cancels it, so only reject type 2 is retried.
		if (dwRejectType == 2)
			return 200;
		else
			return -1;
	}

	public int MessagePending( 
		IntPtr hTaskCallee,
		int dwTickCount,
		int dwPendingType )
	{
		// Gives the same reply for every pending message, whatever its pending type.
		return 2;
	}
	#endregion

	#region public static void Main(string[] arguments)
	[STAThread]
	public static void Main(string[] arguments)
	{
		/*
		 * ToolBoxInstaller.exe /Install  TargetDir ConfigFile [toolbox tab name]
		 * ToolBoxInstaller.exe	/Uninstall TargetDir ConfigFile [toolbox tab name]
		 */
						
		if(arguments.Length != 3 && arguments.Length != 4)
			ShowUsage();
		else
		{
			string targetDir = arguments[1];
			string configFile = arguments[2];
			string toolboxName;
			if(arguments.Length == 3)
				toolboxName = "telerik";
			else
				toolboxName = arguments[3];

			ProductConfiguration productsConfig = ProductConfiguration.FromFile(configFile);
			productsConfig.TargetDir = targetDir;
			
			//Handle the busy threads problem
			ToolBoxInstaller msgFilterObj = new ToolBoxInstaller(productsConfig, toolboxName);
			Telerik.Installation.IMessageFilter oldMsgFilter;

			// Registered before Init, so every COM call to the new IDE instance already goes
			// through this filter.
			ToolBoxInstaller.CoRegisterMessageFilter(msgFilterObj, out oldMsgFilter);

			try
			{				
				msgFilterObj.Dte = ToolBoxInstaller.Init();

				string action = arguments[0];
				// The action is matched case-insensitively; an unrecognised one shows usage after
				// Init has already started the IDE.
				if(action.ToLower() =="/install")						
					msgFilterObj.Install();
				else if(action.ToLower() == "/uninstall")
					msgFilterObj.Uninstall(null);
				else 
					ShowUsage();
				
			}
			catch(Exception e)
			{
				msgFilterObj.Log("INSTALL", e);
			}
			finally
			{	
				// Runs whether the action succeeded or threw, so the filter is unregistered before
				// Main returns.
				msgFilterObj.Revoke();
				
				// Forcing a collection and waiting for finalizers lets the COM wrappers held by
				// the installer be finalized before the process exits.
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}
	}
	#endregion
	#region public static void ShowUsage()
	public static void ShowUsage() 
	{		
		string[] args = Environment.GetCommandLineArgs();
		// Appends the actual command line, joined with "|", to show what was passed.
		MessageBox.Show("ToolBoxInstaller.exe (/install|/uninstall) (TargetDir) (ConfigFile) [toolbox tab name]\n\n" + String.Join("|", args));
	}
	#endregion
	#region DTEVersion 
	/// <summary>
	/// This ProgID both starts the IDE in Init and detects running instances in VStudioRunning.
	/// </summary>
	const string DTEVersion = "VisualStudio.DTE.8.0";//2005
	#endregion
}
#endregion

namespace Telerik.Installation
{
	#region interface IMessageFilter
	[
	System.Runtime.InteropServices.ComImport, 
	System.Runtime.InteropServices.GuidAttribute("00000016-0000-0000-C000-000000000046"),
	System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)
	]
	internal interface IMessageFilter  
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
		int HandleInComingCall( 
			int dwCallType,
			IntPtr hTaskCaller,
			int dwTickCount,
			IntPtr lpInterfaceInfo );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
		int RetryRejectedCall( 
			IntPtr hTaskCallee,
			int dwTickCount,
			int dwRejectType );

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
		int MessagePending( 
			IntPtr hTaskCallee,
			int dwTickCount,
			int dwPendingType );
	}
	#endregion	
}
