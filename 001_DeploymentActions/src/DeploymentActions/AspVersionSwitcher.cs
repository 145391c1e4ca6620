/*
 * Finds the ASP.NET versions registered on the machine and re-maps an IIS path to the newest build
 * of a requested major version. The constructor runs aspnet_regiis -lv once from the running
 * runtime's folder and parses its tab-separated rows into a version-to-folder map. SetAspVersion
 * then picks the greatest version with the requested major and runs that version's aspnet_regiis
 * -s against the IIS path. If the chosen version string is not a key of the map, nothing is run.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace DeploymentActions {
    /// <summary>
    /// Responsible for calling aspnet_regiis and switching the version of
    /// ASP.NET to which a physical directory on disk is mapped.
    /// </summary>
	class AspVersionSwitcher {		
		/// <summary>
		/// Maps each listed version string to the folder holding that row's file; filled once by
		/// the constructor and only read afterwards.
		/// </summary>
		private Hashtable frameworks;

		public AspVersionSwitcher() {
		    frameworks = GetFrameworkPaths();		     
		}

		internal void SetAspVersion(int majorFrameworkVersion, string virtualFolder) {
			string fullVersion = GreatestVersionForMajor(majorFrameworkVersion);
			string regiisFolder = (string)frameworks[fullVersion];

			if(regiisFolder == null) {
				return;
			}			

			// Quotes are stripped so the path cannot end the quoted argument early; null maps to
			// the site root, and "/a" gives -s "W3SVC/1/ROOT/a".
			string safeFolder = virtualFolder == null ? string.Empty : virtualFolder.Replace("\"", "");

			Process regiisProcess = new Process();
			regiisProcess.StartInfo.FileName = Path.Combine(regiisFolder, "aspnet_regiis.exe");
			regiisProcess.StartInfo.Arguments = "-s \"W3SVC/1/ROOT" + safeFolder + "\"";
			regiisProcess.StartInfo.CreateNoWindow = true;
			regiisProcess.StartInfo.RedirectStandardOutput = true;
			regiisProcess.StartInfo.UseShellExecute = false;
			regiisProcess.Start();
			regiisProcess.WaitForExit();
			regiisProcess.Dispose();
		}

		private string GreatestVersionForMajor(int majorVersion) {
			Version greatest = new Version(majorVersion + ".0.0.0");

			foreach(string eachVersion in frameworks.Keys) {
				Version currentVersion = new Version(eachVersion);
				if(currentVersion.Major == majorVersion && currentVersion.CompareTo(greatest) > 0) {
					greatest = currentVersion;
				}				
			}			

			return greatest.ToString();
		}

		internal Hashtable GetFrameworkPaths() {
			string rawOutput = FrameworksRawOutput();
			string[] rows = Regex.Split(rawOutput, "\r?\n");
			
			Hashtable versionMap = new Hashtable();
			
			foreach(string eachRow in rows) {
				// Only rows that split into exactly three tab-separated parts count; the first
				// part is the version and the third a file path whose directory becomes the value.
				string[] rowParts = Regex.Split(eachRow, @"\t+");
				if(rowParts.Length != 3) {
					continue;
				}
								
				string rowVersion = rowParts[0];
				FileInfo fi = new FileInfo(rowParts[2]);
				versionMap[rowVersion] = fi.DirectoryName;
			}

			return versionMap;
		}

		private string FrameworksRawOutput() {
			string runtimeDirectory = RuntimeEnvironment.GetRuntimeDirectory();
			Process regiisListProcess = new Process();
			regiisListProcess.StartInfo.FileName = Path.Combine(runtimeDirectory, "aspnet_regiis.exe");
			regiisListProcess.StartInfo.Arguments = "-lv";
			regiisListProcess.StartInfo.CreateNoWindow = true;
			regiisListProcess.StartInfo.RedirectStandardOutput = true;
			regiisListProcess.StartInfo.UseShellExecute = false;
			regiisListProcess.Start();
			regiisListProcess.WaitForExit();
			
			// The using disposes the process after its standard output has been read in full.
			using(regiisListProcess)
				return regiisListProcess.StandardOutput.ReadToEnd();
		}
	}
}
