/*
 * Holds the static table of virtual directories the installer manages: four parallel arrays where
 * index i gives one entry's alias, physical path, IIS options and required .NET version. The
 * static constructor fills them, with entry 0 as the shared "telerik" parent of the product's
 * entries.
 */
using System.Configuration.Install;

namespace Telerik.SystemTools {   

    public class Configuration {
        private static string defaultName;

        #region Virtual directories and physical paths mappings
        public static string[] TargetVDirs;
        public static string[] TargetPhysicalDirs;
        public static EntryProperties[] TargetProperties;
        public static DotNetVersion[] TargetDotNetVersions;
        #endregion
        
        public static string ProductName(InstallContext context) {
            // Returns the ProductVirtualDirectory installer parameter, or "telerikProduct" when it
            // is absent.
            return context.Parameters["ProductVirtualDirectory"] == null ? defaultName : context.Parameters["ProductVirtualDirectory"];
        }
        static Configuration() {
            defaultName = "telerikProduct";

            TargetVDirs = new string[] {"telerik", "telerik/[ProductName]", "telerik/[ProductName]_NET1", "telerik/[ProductName]_NET2"};
            TargetPhysicalDirs = new string[] {"[CommonFilesFolder]telerik\\web", "[InstallDir]", "[InstallDir]NET1", "[InstallDir]NET2"};
            TargetProperties = new EntryProperties[] {EntryProperties.None, EntryProperties.None, EntryProperties.None, EntryProperties.None};
            TargetDotNetVersions = new DotNetVersion[] {DotNetVersion.AlwaysInstall, DotNetVersion.AlwaysInstall, DotNetVersion.NET1, DotNetVersion.NET2};
        }
    }
}
