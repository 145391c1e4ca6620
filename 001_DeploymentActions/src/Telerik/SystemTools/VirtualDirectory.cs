/*
 * Wraps IIS metabase virtual directories under the root of web site 1 through
 * System.DirectoryServices. An instance is bound to an alias and resolves its DirectoryEntry
 * lazily on first use; static helpers do the same lookups by alias. All of them share one cached
 * root entry that is refreshed on every access, so lookups see changes committed earlier. Create
 * and Delete change the application settings and the metabase node and commit both the entry and
 * the root.
 */
using System;
using System.DirectoryServices;
using System.IO;

namespace Telerik.SystemTools {
    /// <summary>
    /// Flag values; None is 1 rather than 0, and All combines the other three (2 | 4 | 8 = 14)
    /// without None.
    /// </summary>
    public enum EntryProperties
    {
        None = 1,
        NotAnonymous = 2,
        AllowDebugging = 4,
        FriendlyName = 8,
        All = NotAnonymous | AllowDebugging|FriendlyName
    }

    /// <summary>
    /// Values match the framework major version, which the installer casts to int and passes to
    /// AspVersionSwitcher.
    /// </summary>
    public enum DotNetVersion {
        AlwaysInstall = 0,
        NET1 = 1,
        NET2 = 2
    }

    #region [class] VirtualDirectoryException
    public class VirtualDirectoryException : Exception 
    {
        public VirtualDirectoryException() {
        }
        public VirtualDirectoryException(string message) : base(message) {
        }
        public VirtualDirectoryException(string message, Exception innerException) : base(message, innerException) 
        {
        }
    }
    #endregion

    #region [class] VirtualDirectory
    public class VirtualDirectory :IDisposable
    {
        #region [Constants]
        private static readonly string strSchema = "IIsWebVirtualDir";
        private static readonly string rootEntryAlias = "IIS://localhost/W3SVC/1/Root";
        #endregion

        #region [Class Members]
        /// <summary>
        /// Shared by every instance and never closed by Dispose.
        /// </summary>
        private static DirectoryEntry _rootEntry = null;
        private DirectoryEntry _directoryEntry = null;
        private string _alias = string.Empty;
        private EntryProperties _entryProperties = EntryProperties.None;
        #endregion

        #region [Construtors-Destructors]
        public VirtualDirectory(DirectoryEntry dirEntry) 
        {
            _directoryEntry = dirEntry;
            // The alias is taken from the entry's own name, which is only its last path segment.
            _alias = dirEntry.Name;
        }
        public VirtualDirectory(string alias, EntryProperties entryProperties) 
        {
            _alias = alias;
            _entryProperties = entryProperties;
        }
        #endregion
        #region [Bussines/Helpers methods]
        /// <summary>
        /// Asks the root for the child by alias and schema. A missing path gives null; any other
        /// failure falls back to a manual walk, where "telerik/Prod" matches a child named
        /// "telerik" by exact, case-sensitive name and then looks up "Prod" below it the same way.
        /// </summary>
        private static DirectoryEntry GetDirectoryEntry(DirectoryEntry rootEntry, string virtualDirectoryName)
        {
            if(rootEntry == null)
                return null;
            try
            {
                return rootEntry.Children.Find(virtualDirectoryName, strSchema);
            }
            catch(DirectoryNotFoundException)
            {
                return null;
            }
            catch(Exception)
            {
                int delimPos = virtualDirectoryName.IndexOf("/");
                string entryAlias = delimPos > -1?virtualDirectoryName.Substring(0, delimPos):virtualDirectoryName;
                foreach(DirectoryEntry dirEntry in rootEntry.Children)
                    if (string.Equals(dirEntry.Name, entryAlias))
                    {
                        if(delimPos > -1)
                            return GetDirectoryEntry(dirEntry, virtualDirectoryName.Substring(delimPos + 1, virtualDirectoryName.Length - delimPos - 1));
                        else
                            return dirEntry;
                    }
                return null;
            }
        }
        #endregion
        #region [Public members]
        private static DirectoryEntry rootEntry
        {
            get
            {
                if (_rootEntry == null)
                    _rootEntry = new DirectoryEntry(rootEntryAlias);
                // Refreshing on each access makes newly committed children visible to later
                // lookups.
                _rootEntry.RefreshCache();
                return _rootEntry;
            }
        }
        public DirectoryEntry currentEntry
        {
            get
            {
                // A failed lookup leaves the field null, so the next access searches again; a
                // found entry is cached for the object's lifetime.
                if (_directoryEntry == null)
                {
                    if (_alias == string.Empty)
                        throw new VirtualDirectoryException("Alias is not specified for the virtual directory!");
                    _directoryEntry = GetDirectoryEntry(rootEntry, _alias);
                }
                return _directoryEntry;
            }
        }
        #endregion
        #region [Public static Helpers methods]
        public static VirtualDirectory Create(string alias, string physicalPath)
        {
            if(physicalPath.Length == 0)
                throw new VirtualDirectoryException("Physical path for the virtual directory is not specified.");
            if(alias.Length == 0)
                throw new VirtualDirectoryException("Alias for the virtual directory is not specified.");
            
            // The new node gets its physical path, default-document browsing with Default.aspx and
            // an IIS application, and then both it and the root are committed.
            DirectoryEntry dirEntry = rootEntry.Children.Add(alias, strSchema);
            dirEntry.Properties["Path"].Insert(0, physicalPath);
            dirEntry.Properties["DirBrowseFlags"].Value = "EnableDefaultDoc";
            dirEntry.Properties["DefaultDoc"].Value = "Default.aspx";
            dirEntry.Invoke("AppCreate", new object[]{true});
            dirEntry.CommitChanges();
            rootEntry.CommitChanges();
            return new VirtualDirectory(dirEntry);
        }
        public static void Delete(string alias)
        {
            DirectoryEntry dirEntry = GetDirectoryEntry(rootEntry, alias);
            if(dirEntry != null)
            {
                // The application is unloaded and removed before the root's Delete call drops the
                // node by schema and alias, with a commit after each stage.
                dirEntry.Invoke("AppUnload", null);
                dirEntry.Invoke("AppDelete", null);
                dirEntry.CommitChanges();
                rootEntry.CommitChanges();
                rootEntry.Invoke("Delete", new object[]{strSchema, alias});
                rootEntry.CommitChanges();
            }
        }
        public static bool AliasExists(string alias)
        {
            DirectoryEntry dirEntry = GetDirectoryEntry(rootEntry, alias);
            if(dirEntry != null)
                return true;
            else
                return false;
        }
        public void SetLocalPath(string newPath) {
            try {
                currentEntry.Properties["Path"].Value = newPath;
                currentEntry.CommitChanges();
            } catch(Exception e) {
                // Errors are wrapped with the alias to show which directory failed.
                throw new VirtualDirectoryException("Cannot set the path of the virtual directory " + _alias + ".", e);
            }
        }
        #endregion
        #region [Public members]
        public void Delete()
        {
            if(currentEntry != null)
            {
                currentEntry.Invoke("AppUnload", null);
                currentEntry.Invoke("AppDelete", null);
                currentEntry.CommitChanges();
                rootEntry.CommitChanges();
                rootEntry.Invoke("Delete", new object[]{strSchema, _alias});
                rootEntry.CommitChanges();
            }
        }
        public bool Exists
        {
            get
            {
                // Reading this runs the lookup through currentEntry and caches the entry when
                // found.
                if(this.currentEntry != null)
                    return true;
                else
                    return false;
            }
        }
        public string Alias
        {
            get
            {
                return _alias;
            }
        }
        public void Create(string physicalPath)
        {
            if(physicalPath.Length == 0)
                throw new VirtualDirectoryException("Physical path for the virtual directory is not specified.");
            // Checking existence here also looks the alias up, so creating an alias already in the
            // metabase throws instead of adding a duplicate.
            if(this.currentEntry != null)
                throw new VirtualDirectoryException("The specified directory entry already exists");
            // From here the field holds the new entry, so later currentEntry reads skip the
            // lookup.
            _directoryEntry = rootEntry.Children.Add(_alias, strSchema);
            _directoryEntry.Properties["Path"].Insert(0, physicalPath);

            _directoryEntry.Invoke("AppCreate", new object[]{true});
            
            // Options are applied only when the value is not exactly None; each helper then tests
            // its own bit, so All (14) sets authentication, debugging and the friendly name.
            if(_entryProperties != EntryProperties.None) {
                SetUpAppAuthentication();
                SetUpAppDebugging();
                SetUpAppFriendlyName();
            }

            _directoryEntry.CommitChanges();
            rootEntry.CommitChanges();
        }

        private void SetUpAppFriendlyName() {
            if(((_entryProperties & EntryProperties.FriendlyName) > 0 ||
                _entryProperties == EntryProperties.All))
            {
                _directoryEntry.Properties["AppFriendlyName"].Value = _alias;
            }
        }

        private void SetUpAppDebugging() {
            if(((_entryProperties & EntryProperties.AllowDebugging) > 0 ||
                    _entryProperties == EntryProperties.All))
            {
                _directoryEntry.Properties["AppAllowDebugging"][0] = true;
            }
        }

        private void SetUpAppAuthentication() {
            if(((_entryProperties & EntryProperties.NotAnonymous) > 0 ||
                    _entryProperties == EntryProperties.All))
            {
                // Anonymous access is switched off and Basic and NTLM authentication switched on.
                _directoryEntry.Properties["AuthAnonymous"][0] = false;
                _directoryEntry.Properties["AuthBasic"][0] = true;
                _directoryEntry.Properties["AuthNTLM"][0] = true;
            }
        }

        public void Dispose()
        {
            // Only this instance's entry is released; the shared root entry stays open.
            if(_directoryEntry != null)
            {
                _directoryEntry.Close();
                _directoryEntry.Dispose();
            }
        }
        #endregion
    }
    #endregion
}
