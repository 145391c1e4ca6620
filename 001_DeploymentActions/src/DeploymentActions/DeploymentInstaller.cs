/*
 * Installer custom action that publishes the product's folders as IIS virtual directories and
 * removes them on uninstall. Install reads two flags saying which .NET versions are present, then
 * walks Configuration's parallel arrays, creating or repointing each entry whose framework
 * requirement is met and asking AspVersionSwitcher to map it to that framework. Uninstall deletes
 * the entries in reverse order and drops the shared parent only when nothing is left under it.
 * RedirectUser is a separate entry point that opens the installed site in a browser.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections;
using System.Configuration.Install;
using System.DirectoryServices;
using System.Windows.Forms;
using Telerik.SystemTools;

namespace DeploymentActions
{
    /// <summary>
    /// The deployment installer creates virtual directories on the target server,
    /// setting security appropriately and the installation directory specified 
    /// by the user.
    /// It also sets the version of ASP.NET to use for each virtual directory
    /// created.
    /// </summary>
	[RunInstaller(true)]
	public class DeploymentInstaller : Installer
	{    
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Both flags default to true and are switched off only by an installer parameter equal to
        /// the exact lowercase string "false"; "False" or "0" leave them on.
        /// </summary>
        private bool net1Installed = true;
        private bool net2Installed = true;
        
        #region [Installer Overrides]
		public DeploymentInstaller() {
			InitializeComponent();
		}

		public override void Install(IDictionary stateSaver) {
			base.Install(stateSaver);
            // The flags must be read before the directories are created, since the creation loop
            // filters on them.
            ConfigureFrameworkInstallation();
			
            CreateVirtualDirectories();
		}

		public override void Uninstall(IDictionary stateSaver) {
			RemoveVirtualDirectories();			
            base.Uninstall(stateSaver);
		}
        #endregion

        private void ConfigureFrameworkInstallation() {
            if (Context.Parameters["NET1INSTALLED"] != null) {
                net1Installed = Context.Parameters["NET1INSTALLED"] == "false"?false:true;
            }
            if (Context.Parameters["NET2INSTALLED"] != null) {
                net2Installed = Context.Parameters["NET2INSTALLED"] == "false"?false:true;
            }
        }

        private void CreateVirtualDirectories() {
            AspVersionSwitcher versionSwitcher = new AspVersionSwitcher();

            String targetDirectory = Context.Parameters["TargetDir"];
            String commonFilesFolder = Context.Parameters["CommonFilesFolder"];
            // Index i refers to the same entry in all four Configuration arrays, so they must stay
            // the same length.
            for (int i = 0; i < Configuration.TargetVDirs.Length; i ++)
            {				
                try
                {
                    Telerik.SystemTools.DotNetVersion dotNetVersion = Configuration.TargetDotNetVersions[i];

                    // AlwaysInstall entries always proceed; NET1 and NET2 entries are skipped
                    // unless the matching flag is set.
                    if (dotNetVersion != Telerik.SystemTools.DotNetVersion.AlwaysInstall &&
                        (!(dotNetVersion == Telerik.SystemTools.DotNetVersion.NET1 && net1Installed)) &&
                        (!(dotNetVersion == Telerik.SystemTools.DotNetVersion.NET2 && net2Installed))) {
                        continue;
                    }

                    // [ProductName] becomes the ProductVirtualDirectory parameter or the default
                    // name, so "telerik/[ProductName]_NET2" with product "Prod" gives
                    // "telerik/Prod_NET2".
                    String virtualDirectoryAlias = Configuration.TargetVDirs[i].Replace("[ProductName]", Telerik.SystemTools.Configuration.ProductName(Context));
                    using(Telerik.SystemTools.VirtualDirectory dir = new Telerik.SystemTools.VirtualDirectory(virtualDirectoryAlias, Configuration.TargetProperties[i]))
                    {
                        String virtualDirectoryPath = Configuration.TargetPhysicalDirs[i];
                                    
                        // Placeholders are replaced with no separator added, so "[InstallDir]NET1"
                        // yields C:\App\NET1 only when TargetDir ends with a backslash.
                        virtualDirectoryPath = virtualDirectoryPath.Replace("[InstallDir]", targetDirectory);
                        virtualDirectoryPath = virtualDirectoryPath.Replace("[CommonFilesFolder]", commonFilesFolder);
                                    
                        // An existing directory keeps its settings and only gets the new physical
                        // path; a missing one is created with the configured properties.
                        if(dir.Exists) {
                            dir.SetLocalPath(virtualDirectoryPath);
                        }
                        else {
                            dir.Create(virtualDirectoryPath);
                        }
                    }
                    if (!Configuration.TargetVDirs[i].Equals("telerik")) {
                        versionSwitcher.SetAspVersion((int)dotNetVersion, "/" + virtualDirectoryAlias);
                    }
                }
                catch(Exception e)
                {
                    // The user sees the message, and the wrapped InstallException then makes the
                    // install fail.
                    MessageBox.Show("Error creating virtual directories.  Exception details:\n" + e.Message);
                    throw new InstallException("Error creating virtual directories.", e);
                }
            }
        }

		private void RemoveVirtualDirectories() {
            // Walks from the last entry down to index 1 so the product directories under "telerik"
            // go first; index 0 is handled after the loop.
            for(int i = Configuration.TargetVDirs.Length - 1; i > 0; i--)
            {
                using(Telerik.SystemTools.VirtualDirectory dir = new Telerik.SystemTools.VirtualDirectory(Configuration.TargetVDirs[i].Replace("[ProductName]", Telerik.SystemTools.Configuration.ProductName(Context)), Telerik.SystemTools.EntryProperties.None))
                {
                    if (dir.Exists)
                    {
                        dir.Delete();
                    }
                }
            }
            using (Telerik.SystemTools.VirtualDirectory dir = new Telerik.SystemTools.VirtualDirectory(Configuration.TargetVDirs[0], Telerik.SystemTools.EntryProperties.None))
            {
                if (dir.Exists)
                {
                    bool shouldDelete = true;
                    // Any remaining child, such as another product's directory, keeps the shared
                    // parent; the loop only tests whether one exists.
                    foreach (DirectoryEntry entry in dir.currentEntry.Children)
                    {
                        shouldDelete = false;
                        break;
                    }
                    if (shouldDelete)
                        dir.Delete();
                }
            }
		}

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
		}
	}
    public class RedirectUser
    {
		public RedirectUser() {

		}

		public static void Main(string[] args) {
            // Any exception is ignored, so a failure here never surfaces to the user.
            try
            {
                string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string[] paths = path.Split('\\');
                if (paths.Length > 2)
                    System.Diagnostics.Process.Start("http://localhost/" + paths[paths.Length - 3]);
            }
            catch (Exception)
            {
            }
		}
    }
}
