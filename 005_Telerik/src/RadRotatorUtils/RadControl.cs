/*
 * Abstract base for the rotator's data-bound web control. It works out where scripts and skins
 * live and ensures each script, stylesheet or HTML block is emitted once per request. URLs are
 * built in layers: RadControlsDir comes from view state, then an app setting, then a default. That
 * directory is resolved against the application path (or, in the designer, the project's physical
 * location), then extended with the control title, a Scripts folder and the version. A per-request
 * Hashtable in HttpContext.Items records which keys have been written, and both the direct Render
 * helpers and the UpdatePanel path consult it before writing. At PreRenderComplete the control
 * adds skin stylesheets and, inside an UpdatePanel, registers scripts through ScriptManager by
 * reflection.
 */
using System;
using System.Collections;
using System.Configuration;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Design;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls.Ide.IntelliSense.RadRotator;
using System.Web;
using System.Web.UI.WebControls.WebParts;
using System.Web.Security;
using System.Drawing.Design;
using System.Reflection;
using System.Web.UI.Design;
using System.Text.RegularExpressions;
using System.IO;

namespace Telerik.RadRotatorUtils
{
    [RadControlAutoIntelliSense("http://schemas.vendor.example/Intellisense/RadRotator")]
    public abstract class RadControl : DataBoundControl
    {
        #region private members

        /// <summary>
        /// Default for RadControlsDir. The leading '~/' is later replaced by the application path.
        /// </summary>
        private const string DefaultRadControlsDir = "~/RadControls/";
        private const string MessageRadControlsNotPresent = "You have not copied the RadControls folder to the root folder of your web-application or you have applied an update incorrectly. To resolve the problem, review <a href='http://www.vendor.example/support/knowledge-base/kb-article.aspx?b454K=BhB&amp;b454T=YKj'>this link</a>.";
        /// <summary>
        /// Used by SiteDomain only when the current request's Context.Items has no
        /// 'TelerikSiteDomain' entry.
        /// </summary>
        private string _siteDomain = "www.vendor.example";
        /// <summary>
        /// Cache for ApplicationPath; empty means it has not been looked up yet.
        /// </summary>
        private string _applicationPath = string.Empty;
        /// <summary>
        /// Page.Items key under which GetScriptManager caches the ScriptManager it finds.
        /// </summary>
        private const string AjaxScriptManagerKey = "Telerik.WebControls.AJAX.ScriptManager";
        #endregion

        /// <summary>Delegate definition</summary>
        public delegate void RadControlsDirChangedHandler(RadControl control);
        /// <summary>
        /// Raised by the RadControlsDir setter after the new value has been stored in view state.
        /// </summary>
        protected event RadControlsDirChangedHandler RadControlsDirChanged;
 

        /// <summary>
        /// Default constructor
        /// </summary>
        protected RadControl()
        {
        }
        /// <summary>
        /// Exposes the protected DesignMode flag to other code in this assembly.
        /// </summary>
        internal bool IsDesignMode
        {
            get
            {
                return this.DesignMode;
            }
        }
        #region public properties

        /// <summary>
        /// Component version
        /// </summary>
        [Browsable(true), Category("Misc"), Description("Gets component's current version"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static ControlVersion Version
        {
            // Shared by all instances and created once by the static field initializer at the end
            // of the class.
            get { return _version; }
        }

        [Category("Behavior"), DefaultValue(DefaultRadControlsDir), NotifyParentProperty(true), Description("Relative path to RadControls folder.")]
        public string RadControlsDir
        {
            get
            {
                // Lookup order is view state, then the RadControlsDir app setting, then
                // '~/RadControls/'. Only the setter appends a slash, so a configured value without
                // one comes back as is; RadControlsUrl adds the slash later.
                string dir = (string)ViewState["RadControlsDir"];
                if (dir == null)
                {
                    if (ConfigurationSettings.AppSettings["Telerik.WebControls.RadControlsDir"] != null)
                        dir = ConfigurationSettings.AppSettings["Telerik.WebControls.RadControlsDir"];
                    else
                        dir = DefaultRadControlsDir;
                }
                return dir;
            }
            set
            {
                // The slash is added before storing, so 'Controls' is stored as 'Controls/' and
                // change handlers read the slashed value.
                ViewState["RadControlsDir"] = EndWithSlash(value);
                if (RadControlsDirChanged != null)
                    RadControlsDirChanged(this);
            }
        }

        [
        Category("Behavior"),
        DefaultValue(true)
        ]
        public bool UseEmbeddedScripts
        {
            get
            {
                // A missing view state entry means the default, true, matching the DefaultValue
                // attribute.
                if (ViewState["UseEmbeddedScripts"] == null)
                    return true;

                return (bool)ViewState["UseEmbeddedScripts"];
            }
            set { ViewState["UseEmbeddedScripts"] = value; }
        }
        
        [Browsable(false), Description("This property provides the Application Path data. Could be used in user scenarios requiring  such type of data, like URI building or resources (navigation links and images). Appends the \"/\" character at the end of the path automatically.")]
        internal string ApplicationPath
        {
            get
            {
                // Concatenating with an empty string turns a null field into empty, so both null
                // and empty trigger the lookup. With no HttpContext the field stays empty and is
                // looked up again on the next read.
                if (string.Empty + _applicationPath == string.Empty)
                {
                    if (HttpContext.Current != null)
                        _applicationPath = EndWithSlash(HttpContext.Current.Request.ApplicationPath);
                    else
                        _applicationPath = string.Empty;
                }
                return _applicationPath;
            }
        }

        internal bool IsLocalhost
        {
            get
            {
                // True when the server name is 'localhost' in any case, or the local address is
                // the IPv4 loopback.
                return GetServerVariable("SERVER_NAME").ToLower() == "localhost" || (GetServerVariable("LOCAL_ADDR") == "127.0.0.1");
            }
        }

        internal string SiteDomain
        {
            get
            {
                // A per-request 'TelerikSiteDomain' item takes priority over the instance value,
                // including one set through the setter.
                if (Context.Items["TelerikSiteDomain"] != null) return (string)Context.Items["TelerikSiteDomain"];

                return _siteDomain;
            }
            set
            {
                _siteDomain = value;
            }
        }

        internal string RadControlsUrl
        {
            get
            {
                // With RadControlsDir '~/RadControls/' and application path '/shop/' at run time,
                // this gives '/shop/RadControls/'.
                return EndWithSlash(ResolveAbsoluteUrl(RadControlsDir));
            }
        }

        internal string ControlUrl
        {
            get
            {
                // Continuing the example, this gives '/shop/RadControls/Rotator/'.
                return RadControlsUrl + EndWithSlash(ControlHelper.ControlTitle);
            }
        }

        internal virtual string ScriptsUrl
        {
            get
            {
                return ControlUrl + EndWithSlash("Scripts") + EndWithSlash(Version.ToString("$m_$n_$b"));
            }
        }

        #endregion

        #region private properties



        #endregion

        #region public methods

        internal string GetServerVariable(string name)
        {
            // Outside a request every variable reads as an empty string.
            if (HttpContext.Current != null)
            {
                return HttpContext.Current.Request.ServerVariables[name];
            }
            return string.Empty;
        }

        /// <summary>
        /// Used in the designer to map a virtual path to a disk path through the IWebApplication
        /// design service. Without a site the path comes back unchanged. A matching project item
        /// gives its physical path with a trailing directory separator. Otherwise every '~/' is
        /// replaced by the root project item's physical path.
        /// </summary>
        internal string ResolvePhysicalLocation(string path)
        {
            ISite site = GetSite();
            if (site == null) return path;
            IWebApplication service = (IWebApplication)site.GetService(typeof(IWebApplication));

            IProjectItem projectItem = service.GetProjectItemFromUrl(path);
            if (projectItem != null)
            {
                string pathToResource = projectItem.PhysicalPath;
                if (!pathToResource.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    return projectItem.PhysicalPath + System.IO.Path.DirectorySeparatorChar;
                }
                return projectItem.PhysicalPath;
            }

            return path.Replace("~/", service.RootProjectItem.PhysicalPath);
        }

        internal ISite GetSite()
        {
            // Falls back to the nearest ancestor that has a site; returns null when no control up
            // the tree has one.
            if (Site != null) return Site;
            
            Control parent = Parent;

            while (parent != null)
            {
                if (parent.Site != null)
                {
                    return parent.Site;
                }
                parent = parent.Parent;
            }

            return null;
        }

        internal virtual string ResolveAbsoluteUrl(string url)
        {
            // In the designer, a resolved path that exists on disk as a directory or file is
            // returned as a physical path; otherwise ResolveClientUrl handles the URL. At run time
            // every '~/' is replaced by ApplicationPath, e.g. '~/RadControls/' becomes
            // '/shop/RadControls/'.
            if (DesignMode)
            {
                string pathToResource = ResolvePhysicalLocation(url);
                if (System.IO.Directory.Exists(pathToResource) || System.IO.File.Exists(pathToResource)) return pathToResource;
                else return ResolveClientUrl(url);

            }

            return url.Replace("~/", ApplicationPath);
        }

        internal static string EndWithSlash(string path)
        {
            // Uses the main separator when the path already contains it, else the alternate one.
            // On Windows, where these are \ and /, 'C:\Site' becomes 'C:\Site\' and '~/Dir'
            // becomes '~/Dir/'. A path that already ends with the chosen separator is returned
            // unchanged.
            string separator = path.IndexOf(System.IO.Path.DirectorySeparatorChar) >= 0 ? System.IO.Path.DirectorySeparatorChar.ToString() : System.IO.Path.AltDirectorySeparatorChar.ToString();
            if (!path.EndsWith(separator))
            {
                path = path + separator;
            }
            return path;
        }

		protected string FormatControlMessage(string message, string color, bool showVersion)
        {
            string prefix = string.Empty;
            // With the version shown, the prefix reads like 'RadRotator v2.1.0: ', formatted by
            // ControlVersion through IFormattable.
            if (showVersion)
                prefix = string.Format("Rad{0} v{1:$m.$n.$b}: ", ControlHelper.ControlTitle, Version);

			// Wraps the prefix and message in an inline span with a white background and the given
			// text color. The message is inserted as given, without HTML encoding.
			return string.Format("<span style=\"display: inline; font:normal 8pt MS Sans Serif;background-color:white;color:{0}\">{1}{2}</span>", color, prefix, message);
        }

		internal void RenderVersionStamp(HtmlTextWriter output)
        {
            // Writes an HTML comment holding major.minor.build into the output.
            output.Write("<!-- {0:$m.$n.$b} -->", Version);
        }

        private string FormatControlMessage(string message, string color)
        {
            return FormatControlMessage(message, color, true);
        }

        private string FormatControlMessage(string message)
        {
            // Red text with the version prefix, as used for the missing-folder notice in
            // CheckWorkingConditions.
            return FormatControlMessage(message, "red", true);
        }

        protected bool CheckIfScriptsFolderExists()
        {
            // An http or https scripts location is reported as present without checking. Otherwise
            // ScriptsUrl is mapped with Server.MapPath, which needs a current HttpContext.
            if (IsRemoteUrl(this.ScriptsUrl))
                return true;

            return System.IO.Directory.Exists(System.Web.HttpContext.Current.Server.MapPath(this.ScriptsUrl));
        }

        static Regex remoteUrlMatcher = new Regex(@"^https?://", RegexOptions.IgnoreCase);

        protected internal bool IsRemoteUrl(string url)
        {
            return remoteUrlMatcher.IsMatch(url);
        }

        internal static bool IsInMsAjaxRequest()
        {
            if (HttpContext.Current == null || HttpContext.Current.Request == null) return false;
            string[] ajaxHeaders = new string[] { "Pragma", "x-microsoftajax" };
            bool isInMsAjaxRequest = false;
            foreach (string header in ajaxHeaders)
            {
                if (!string.IsNullOrEmpty(HttpContext.Current.Request.Headers[header])
                    && HttpContext.Current.Request.Headers[header].IndexOf("Delta=true") >= 0)
                {
                    isInMsAjaxRequest = true;
                    break;
                }
            }

            return isInMsAjaxRequest;
        }


        /// <summary>
        /// Recomputed on every read, unlike the cached UpdatingUpdatePanel.
        /// </summary>
        internal bool InAjaxUpdatePanel
        {
            get
            {
                return IsInAjaxUpdatePanel(this);
            }
        }

        internal bool UpdatedByMsAjax
        {
            get
            {
                // Only during a partial postback does this walk up from the control. At each level
                // it tests whether the current control sits between sibling marker controls whose
                // type names are PreControlToAjaxify and PostControlToAjaxify. InAjaxUpdatePanel
                // does not depend on the loop, so when it is true the result is true at the first
                // level.
                if (IsInMsAjaxRequest())
                {
                    Control parent = this;
                    while (parent != null && parent.Parent != null)
                    {
                        // At the ends of a Controls collection, the neighbour index is clamped to
                        // the control itself. For example, with three children and the current one
                        // at index 2, previdx is 1 and nextidx stays 2, so the pair test fails
                        // there.
                        int cidx = parent.Parent.Controls.IndexOf(parent);
                        int previdx = cidx > 0 ? cidx - 1 : 0;
                        int nextidx = cidx < parent.Parent.Controls.Count - 1 ? cidx + 1 : cidx;

                        Control prevControl = parent.Parent.Controls[previdx];
                        Control nextControl = parent.Parent.Controls[nextidx];

                        bool insidePostControlToAjaxify = prevControl.GetType().FullName == "Telerik.Web.UI.PreControlToAjaxify" && nextControl.GetType().FullName == "Telerik.Web.UI.PostControlToAjaxify";
                        if (InAjaxUpdatePanel || insidePostControlToAjaxify) return true;
                        parent = parent.Parent;
                    }
                }
                return false;
            }
        }
        internal static bool IsInAjaxUpdatePanel(Control target)
        {
            // Without a request, no control is treated as inside an UpdatePanel.
            if (HttpContext.Current == null) return false;
            if (HttpContext.Current.Request == null) return false;
            Control ajaxPanel = GetUpdatingUpdatePanel(target);
            return ajaxPanel != null;
        }
        Control _updatingUpdatePanel;

        /// <summary>
        /// Caches only a non-null panel; a null result is searched for again on the next read.
        /// </summary>
        private Control UpdatingUpdatePanel
        {
            get
            {
                if (_updatingUpdatePanel == null)
                {
                    _updatingUpdatePanel = GetUpdatingUpdatePanel(this);
                }

                return _updatingUpdatePanel;
            }
        }
        /// <summary>
        /// Searches ancestors, starting with the parent, for the nearest UpdatePanel. It is skipped
        /// entirely when no ScriptManager can be found in Page.Items.
        /// </summary>
        private static Control GetUpdatingUpdatePanel(Control target)
        {
            // when no ScriptManager we have no UpdatePanel
            if (GetScriptManager(target.Page) == null) return null;

            Control parent = target.Parent;
            while (parent != null)
            {
                if (IsUpdatePanel(parent))
                {
                    return parent;
                }
                parent = parent.Parent;
            }
            return null;
        }

        internal static bool IsUpdatePanel(Control target)
        {
            // Resolved by assembly-qualified name at run time. Type.GetType returns null when that
            // exact assembly version cannot be loaded, and then no control counts as an
            // UpdatePanel.
            Type updatePanelType = Type.GetType("System.Web.UI.UpdatePanel, System.Web.Extensions, Version=1.0.61025.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            if (updatePanelType == null) return false;
            return updatePanelType.IsInstanceOfType(target);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Skins and UpdatePanel scripts wait for the page's PreRenderComplete, which fires
            // after the PreRender of every control.
            this.Page.PreRenderComplete += new EventHandler(Page_PreRenderComplete);
        }

        void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // Stylesheets are added on every request. Scripts and localization are registered only
            // inside an UpdatePanel. The client object script is registered only when, in
            // addition, this is a partial postback outside the designer.
            RenderRuntimeSkin();
            if (this.InAjaxUpdatePanel)
            {
                RenderScriptFiles();
				RegisterLocalization();
				if (!this.IsDesignMode && IsInMsAjaxRequest())
				{
					RegisterClientObject();
				}
            }
        }

        /// <summary>
        /// First holds whether embedded web resources are used. Second holds the resource name in
        /// that case, otherwise the file's URL under ScriptsUrl.
        /// </summary>
        internal Pair GetScriptInfo(string scriptName)
        {
            Pair scriptInfo = new Pair();
            scriptInfo.First = this.IsUsingWebResourceScripts();
            if (this.IsUsingWebResourceScripts())
                scriptInfo.Second = this.GetScriptResourceName(scriptName);
            else
                scriptInfo.Second = this.ScriptsUrl + scriptName;

            return scriptInfo;
        }

        #region "Script registration methods.." algorithm for UpdatePanel


        /// <summary>
        /// Each file is keyed as 'AssemblyName.file'. This is the same key the Render helpers use,
        /// so a file is sent once per request, whichever path reaches it first and whichever
        /// control asks.
        /// </summary>
        private void RenderScriptFiles()
        {
            foreach (string s in JavaScriptFiles)
            {
                string scriptblockkey = string.Format("{0}.{1}", Version.AssemblyName, s);
                if (IsUsingWebResourceScripts())
                {
                    GetScriptUrlAsWebResource(s);
                    if (!IsClientScriptBlockRegistered(scriptblockkey))
                    {
                        RegisterClientScriptBlock(scriptblockkey);

                        // Embedded scripts are registered as web resources of the RadControl type.
                        // Files on disk are registered below as includes pointing under
                        // ScriptsUrl.
                        RegisterClientScriptResource(GetWebResourceType(), GetScriptResourceName(s));
                    }
                }
                else
                {
                    string src = ScriptsUrl + s;
                    if (!IsClientScriptBlockRegistered(scriptblockkey))
                    {
                        RegisterClientScriptBlock(scriptblockkey);
                        RegisterClientScriptInclude(GetWebResourceType(), scriptblockkey, src);
                    }
                }
            }
        }

        private void RegisterClientScriptResource(Type type, string scriptResourceName)
        {
            // Calls ScriptManager's static method by reflection, passing the enclosing UpdatePanel
            // as the control. It does nothing when no UpdatePanel encloses this control.
            if (UpdatingUpdatePanel != null)
            {
                Type ScriptManagerType = Type.GetType("System.Web.UI.ScriptManager, System.Web.Extensions, Version=1.0.61025.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                // Picks the overload by its exact parameter list: Control, Type and string.
                MethodInfo method = ScriptManagerType.GetMethod("RegisterClientScriptResource", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(System.Web.UI.Control), typeof(Type), typeof(string) }, null);

                method.Invoke(null, new object[] { UpdatingUpdatePanel, type, scriptResourceName });
            }
        }

        private void RegisterStartupScript(Type type, string clientID, string scriptBlock, bool renderTags)
        {
            if (UpdatingUpdatePanel != null)
            {
                Type ScriptManagerType = Type.GetType("System.Web.UI.ScriptManager, System.Web.Extensions, Version=1.0.61025.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                // Picks the five-parameter overload taking Control, Type, key, script and a flag
                // for adding script tags.
                MethodInfo method = ScriptManagerType.GetMethod("RegisterStartupScript", BindingFlags.Public | BindingFlags.Static,
                    null, new Type[] { typeof(System.Web.UI.Control), typeof(Type), typeof(string), typeof(string), typeof(bool) }, null);

                method.Invoke(null, new object[] { UpdatingUpdatePanel, type, clientID, scriptBlock, renderTags });
            }
        }

        private void RegisterClientScriptInclude(Type type, string scriptKey, string scriptFileUrl)
        {
            if (UpdatingUpdatePanel != null)
            {
                Type ScriptManagerType = Type.GetType("System.Web.UI.ScriptManager, System.Web.Extensions, Version=1.0.61025.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                // Picks the overload taking Control, Type, key and URL.
                MethodInfo method = ScriptManagerType.GetMethod("RegisterClientScriptInclude", BindingFlags.Public | BindingFlags.Static,
                    null, new Type[] { typeof(System.Web.UI.Control), typeof(Type), typeof(string), typeof(string) }, null);

                method.Invoke(null, new object[] { UpdatingUpdatePanel, type, scriptKey, scriptFileUrl });
            }
        }

        private object GetScriptManager()
        {
            return GetScriptManager(this.Page);
        }
        /// <summary>
        /// The first call scans Page.Items for a key naming System.Web.UI.ScriptManager, or equal
        /// to the IScriptManager interface name. It caches the value under AjaxScriptManagerKey so
        /// later calls read it directly. The write inside the loop is followed at once by a return,
        /// so enumeration never continues over the changed collection.
        /// </summary>
        private static object GetScriptManager(System.Web.UI.Page page)
        {
            if (page.Items[AjaxScriptManagerKey] != null)
            {
                return page.Items[AjaxScriptManagerKey];
            }
            foreach (System.Collections.DictionaryEntry entry in page.Items)
            {
                if (entry.Key.ToString().IndexOf("System.Web.UI.ScriptManager") >= 0 || entry.Key.ToString() == "System.Web.UI.IScriptManager")
                {
                    page.Items[AjaxScriptManagerKey] = entry.Value;
                    return page.Items[AjaxScriptManagerKey];
                }
            }
            return null;
        }

        private void RegisterLocalization()
        {
            // An empty script registers nothing. The language serves as the startup-script key
            // together with the control type.
            string script = LocalizationScript;
            if (script != string.Empty)
                RegisterStartupScript(this.GetType(), LocalizationLanguage, script, true);
        }

        private void RegisterClientObject()
        {
            // Keyed by ClientID, so each control instance registers its own startup script.
            string script = InitScript;
            if (script != string.Empty)
                RegisterStartupScript(this.GetType(), this.ClientID, script, true);
        }

        #endregion


        #region "Virtual properties..CSS,JavaScript files and scripts.."
        /// <summary>
        /// Overridable hooks for derived controls. The base returns empty values, which make the
        /// registration and render methods do nothing.
        /// </summary>
        protected internal virtual string InitScript
        {
            get
            {
                return string.Empty;
            }
        }

        protected virtual string LocalizationLanguage
        {
            get
            {
                return string.Empty;
            }
        }

        protected internal virtual string LocalizationScript
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// File names relative to ScriptsUrl, or to the embedded Scripts resource namespace when
        /// embedded scripts are used.
        /// </summary>
        protected internal virtual string[] JavaScriptFiles
        {
            get
            {
                return new string[] { };
            }
        }

        protected virtual string[] ControlCssFiles
        {
            get
            {
                return new string[] { };
            }
        }

        private void RegisterCssFile(string path)
        {
            // The shared per-request key set stops repeats across controls. IsCssPathRegistered
            // then skips adding a link that already sits in the page header.
            if (!IsClientScriptBlockRegistered(path))
            {
                RegisterClientScriptBlock(path);
                if (IsCssPathRegistered(path)) return;
                HtmlLink link = new HtmlLink();
                link.Attributes["type"] = "text/css";
                link.Attributes["rel"] = "stylesheet";
                link.Attributes["href"] = path;
                this.Page.Header.Controls.Add(link);
            }
        }

        private bool IsCssPathRegistered(string path)
        {
            foreach (Control ctrl in this.Page.Header.Controls)
            {
                if (ctrl is HtmlLink)
                {
                    HtmlLink link = (HtmlLink)ctrl;
                    // A cheap file-name comparison comes first. Then the link's href, resolved
                    // both as a client URL and as an application URL, is compared
                    // case-insensitively with the path.
                    if (System.IO.Path.GetFileName(path) != System.IO.Path.GetFileName(link.Href)) continue;
                    if (this.ResolveClientUrl(link.Href).ToLower() == path.ToLower()) return true;
                    if (this.ResolveUrl(link.Href).ToLower() == path.ToLower()) return true;
                }
            }
            return false;
        }

        #endregion




        private void RenderRuntimeSkin()
        {
            // Without a server-side head element there is nowhere to add links, so skins are
            // skipped.
            if (Page.Header == null) return;
            foreach (string cssFile in ControlCssFiles)
                RegisterCssFile(cssFile);
        }

        internal string GetPostBackEventReference(Control control, string argument)
        {
            return Page.ClientScript.GetPostBackEventReference(control, argument);
        }

        internal static string GetPostBackEventReference(Page page, Control control, string argument)
        {
            return page.ClientScript.GetPostBackEventReference(control, argument);
        }


        /// <summary>Flags used to check the control working conditions</summary>
        protected enum WorkingConditionFlags
        {
            None = 0x00,
            ScriptsFolder = 0x01,
            LicenseKey = 0x02,
            /// <summary>
            /// Both bits combined, value 3.
            /// </summary>
            All = ScriptsFolder | LicenseKey
        }

        /// <summary>Use this method to check the control working conditions and output warning/error messages if necessary</summary>
        /// <param name="workingConditionFlags">Determinse what validations to make</param>
        /// <param name="errorMessage">Returns warning/error message depending of the type of error</param>
        /// <returns>True if the control can load normally and false if a error or warning should be displayed</returns>
        protected bool CheckWorkingConditions(WorkingConditionFlags workingConditionFlags, out string errorMessage)
        {
            // Always true in the designer. Only the ScriptsFolder bit is tested here. When it is
            // set and the folder is missing, the result is false with the red, versioned
            // missing-folder message.
            errorMessage = string.Empty;

            if (this.DesignMode)
                return true;

            if (((workingConditionFlags & WorkingConditionFlags.ScriptsFolder) == WorkingConditionFlags.ScriptsFolder) && !CheckIfScriptsFolderExists())
            {
                errorMessage = FormatControlMessage(MessageRadControlsNotPresent);
                return false;
            }

            return true;
        }

        protected bool IsUsingWebResourceScripts()
        {
            return UseEmbeddedScripts;
        }

        protected bool CheckWorkingConditions(out string errorMessage)
        {
            // Embedded scripts need no folder on disk, so no check is made. Otherwise all flags
            // are passed on.
            if (this.IsUsingWebResourceScripts())
            {
                errorMessage = string.Empty;
                return true;
            }
            else
            {
                return CheckWorkingConditions(WorkingConditionFlags.All, out errorMessage);
            }
        }

        /// <summary>
        /// One Hashtable per request lives in HttpContext.Items under 'RadControlsScripts' and is
        /// shared by every RadControl. Outside a request each call returns a fresh, unstored table,
        /// so nothing is remembered between calls.
        /// </summary>
        private static Hashtable GetRegisterHashtable()
        {
            Hashtable RegisterHashtable = null;
            if ((HttpContext.Current != null) && (HttpContext.Current.Items.Contains("RadControlsScripts")))
                RegisterHashtable = (Hashtable)HttpContext.Current.Items["RadControlsScripts"];
            else
            {
                RegisterHashtable = new Hashtable();
                if (HttpContext.Current != null)
                    HttpContext.Current.Items["RadControlsScripts"] = RegisterHashtable;
            }

            return RegisterHashtable;

        }
        internal static bool IsClientScriptBlockRegistered(string scriptKey)
        {
            Hashtable registerHashtable = GetRegisterHashtable();
            return (registerHashtable.Contains(scriptKey));
        }

        internal static void RegisterClientScriptBlock(string scriptKey)
        {
            Hashtable registerHashtable = GetRegisterHashtable();
            // Hashtable.Add throws on a duplicate key, so callers test
            // IsClientScriptBlockRegistered first.
            registerHashtable.Add(scriptKey, true);
        }

        #region "Static methods" - used when in the IScriptControl.Render method (not accessible in UpdatePanel Mode)

        /// <summary>
        /// Writes htmlBlock only the first time htmlKey is seen in this request.
        /// </summary>
        internal static void RenderOnce(HtmlTextWriter output, string htmlKey, string htmlBlock)
        {
            if (!IsClientScriptBlockRegistered(htmlKey))
            {
                RegisterClientScriptBlock(htmlKey);
                output.Write(htmlBlock);
            }
        }

        internal static void RenderScriptOnce(HtmlTextWriter output, string scriptKey, string scriptBlock)
        {
            if (!IsClientScriptBlockRegistered(scriptKey))
            {
                RegisterClientScriptBlock(scriptKey);
                RenderScript(output, scriptBlock);
            }
        }

        internal static void RenderScript(HtmlTextWriter output, string scriptBlock)
        {
            // Emits an inline script element of type text/javascript. The block is written without
            // escaping.
            output.WriteBeginTag("script");
            output.WriteAttribute("type", "text/javascript");
            output.Write('>');
            output.Write(scriptBlock);
            output.WriteEndTag("script");
        }

        #endregion


        #region "Static methods" - to be called in the Render() method

        internal string GetScriptResourceName(string javaScriptFile)
        {
            return GetScriptResourceNameStatic(javaScriptFile);
        }

        internal static string GetScriptResourceNameStatic(string javaScriptFile)
        {
            // Builds the embedded resource name from the control title and file name; for 'x.js'
            // it ends in '.Rotator.Scripts.x.js'.
            return string.Format("Telerik.WebControls.RadControls.{0}.Scripts.{1}", ControlHelper.ControlTitle, javaScriptFile);
        }

        internal string GetScriptUrlAsWebResource(string javaScriptFile)
        {
            string scriptResourceName = GetScriptResourceName(javaScriptFile);
            return GetProperWebResourceUrl(scriptResourceName);
        }

        internal string GetProperWebResourceUrl(string webResourceName)
        {
            if (Page != null)
            {
                string webResourceUrl = this.Page.ClientScript.GetWebResourceUrl(GetWebResourceType(), webResourceName);
                // Escapes each '&t' so the URL can go straight into an HTML attribute. Returns
                // empty when the control has no page.
                return webResourceUrl.Replace("&t", "&amp;t");
            }
            else
                return string.Empty;
        }

        internal Type GetWebResourceType()
        {
            // Walks base types up to RadControl itself. Web resources are therefore always looked
            // up against RadControl's type, and so its assembly, whatever the subclass.
            Type runtimeType = GetType();
            while (runtimeType != typeof(RadControl))
            {
                runtimeType = runtimeType.BaseType;
            }
            return runtimeType;
        }

        internal string GetSkinCssUrlAsWebResources(string skinName, string cssFileName)
        {
            string resourceName = string.Format("Telerik.WebControls.RadControls.{0}.Skins.{1}.{2}", ControlHelper.ControlTitle, skinName, cssFileName);
            return GetProperWebResourceUrl(resourceName);
        }

        internal string GetSkinFileUrlAsWebResource(string skinName, string fileName)
        {
            string resourceName = string.Format("Telerik.WebControls.RadControls.{0}.Skins.{1}.{2}", ControlHelper.ControlTitle, skinName, fileName);
            return GetProperWebResourceUrl(resourceName);
        }
        internal virtual void RenderScriptFile(HtmlTextWriter output, string scriptKey, string name)
        {
            // The key is always rebuilt as 'AssemblyName.name', the same form RenderScriptFiles
            // and the UpdatePanel path use. A file is therefore written once per request, by
            // whichever path reaches it first.
            scriptKey = string.Format("{0}.{1}", Version.AssemblyName, name);
            if (!IsClientScriptBlockRegistered(scriptKey))
            {
                RegisterClientScriptBlock(scriptKey);
            }
            else return;

            // The embedded branch writes the tag here. The other branch calls the two-argument
            // overload, which writes a src under ScriptsUrl.
            if (IsUsingWebResourceScripts())
            {
                output.WriteBeginTag("script");
                output.WriteAttribute("type", "text/javascript");
                output.WriteAttribute("src", GetScriptUrlAsWebResource(name));
                output.Write('>');
                output.WriteEndTag("script");
            }
            else
            {
                RenderScriptFile(output, name);
            }
        }

        internal virtual void RenderScriptFile(HtmlTextWriter output, string relativeFilePath)
        {
            output.WriteBeginTag("script");
            output.WriteAttribute("type", "text/javascript");

            // Same choice as in GetScriptInfo: the web resource URL, or ScriptsUrl plus the
            // relative path.
            if (IsUsingWebResourceScripts())
                output.WriteAttribute("src", GetScriptUrlAsWebResource(relativeFilePath));
            else
                output.WriteAttribute("src", string.Format("{0}{1}", ScriptsUrl, relativeFilePath));

            output.Write('>');
            output.WriteEndTag("script");
        }

        internal virtual void RenderScriptFiles(HtmlTextWriter output)
        {
            foreach (string s in JavaScriptFiles)
            {
                string scriptblockkey = string.Format("{0}.{1}", Version.AssemblyName, s);
                if (!IsClientScriptBlockRegistered(scriptblockkey))
                {
                    RegisterClientScriptBlock(scriptblockkey);
                    RenderScriptFile(output, s);
                }
            }
        }

        /// <summary>
        /// One key guards the whole group. A later call with the same key writes none of its files,
        /// even if the list differs.
        /// </summary>
        internal virtual void RenderScriptFiles(HtmlTextWriter output, string scriptsKey, params string[] relativeFilePaths)
        {
            if (!IsClientScriptBlockRegistered(scriptsKey))
            {
                RegisterClientScriptBlock(scriptsKey);
                foreach (string relativeFilePath in relativeFilePaths)
                    RenderScriptFile(output, relativeFilePath);
            }
        }

        #endregion

        #endregion

        #region private members

        /// <summary>
        /// Built once when the class is initialised. It reads the name and version of the assembly
        /// containing ControlVersion.
        /// </summary>
        private static ControlVersion _version = new ControlVersion();

        #endregion

    }
}
