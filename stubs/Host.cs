// Stand-in for the host platform (not its real code): the app base, the page tree, requests and sessions.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;

namespace Ozeki
{
    public enum OzVisibility { Hidden, Menu, Menu_OnlyAdmin }
    public enum OzSessionType { CEF }
    public enum OzMessagingModeType { P2PCooperation }
    public enum OzCreateAction { Created }
    public enum OzHttpDownloadMode { File, Ajax }
    public enum OzHttpRedirectType { None }
    public enum LogLevel { Error }

    /// <summary>
    /// The base of an app. The host calls InitLoadedOrCreated once it has loaded or created the
    /// app, then CreatePages, Start and Stop.
    /// </summary>
    public abstract class FenreRa
    {
        public abstract string ProductCode { get; }
        public abstract string AppName { get; }
        public abstract string Slogen { get; }
        public abstract string Icon { get; }
        public abstract OzMessagingModeType MessagingMode { get; }
        public OzSiteMap AppSitemap { get; protected set; }
        public string LogSource => AppName;
        public virtual void CreatePages() { }

        /// <summary>
        /// The app's menu lists the pages under its node, so the node stands for it.
        /// </summary>
        public OzSiteMap CreateMenu() => AppSitemap;

        public void Start() => StartApp();
        public void Stop() => StopApp();
        public void InitLoadedOrCreated(OzCreateAction createAction) => PerformInitLoadedOrCreated2(createAction);
        protected virtual void StartApp() { }
        protected virtual void StopApp() { }
        protected virtual void PerformInitLoadedOrCreated2(OzCreateAction createAction) { }
    }

    public abstract class FenreRaLabeling
    {
        public abstract string BrandName { get; }
        public abstract string ProductName { get; }
        public abstract Type AppType { get; }
        public abstract string Version { get; }
        public abstract string Website { get; }
        public abstract string Email { get; }
        public abstract string ProductDescription { get; }
        public abstract string Icon { get; }
    }

    /// <summary>
    /// A node of the page tree; Instance is its root. A node with a "Main" component is a page,
    /// whose full name is the nearest Prefix above it, "/", and its own name. A page shows the
    /// title, toolbar, menu and status bar of the nearest node above it (itself included) that set one.
    /// </summary>
    public class OzSiteMap
    {
        private readonly List<OzSiteMap> _children = new List<OzSiteMap>();
        private readonly Dictionary<string, OzGPC> _components = new Dictionary<string, OzGPC>();

        private OzSiteMap(OzSiteMap parent, string name, OzVisibility visibility)
        {
            Parent = parent;
            Name = name;
            DisplayTitle = name;
            Visibility = visibility;
        }

        public static OzSiteMap Instance { get; } = new OzSiteMap(null, "", OzVisibility.Menu);
        public OzSiteMap Parent { get; }
        public string Name { get; }
        public string DisplayTitle { get; private set; }
        public OzVisibility Visibility { get; }
        public string Prefix { get; set; }
        public List<OzUserGroup> AllowedUserGroups { get; } = new List<OzUserGroup>();
        public OzGPL_Default PageLayout { get; set; }
        public IEnumerable<OzSiteMap> Children => _children;
        public bool IsPage => _components.ContainsKey("Main");

        public string FullName
        {
            get
            {
                var node = Parent;
                while (null != node && null == node.Prefix)
                    node = node.Parent;
                return null == node ? Name : node.Prefix + "/" + Name;
            }
        }

        public void SetTitle(OzGPC title) => _components["Title"] = title;
        public void SetToolbar(OzGPC toolbar) => _components["Toolbar"] = toolbar;
        public void SetMenu(OzGPC menu) => _components["Menu"] = menu;
        public void SetStatusbar(OzGPC statusbar) => _components["Statusbar"] = statusbar;
        public OzGPC GetComponent(string name) => _components.TryGetValue(name, out var component) ? component : Parent?.GetComponent(name);

        public OzSiteMap AddChild(string name, OzVisibility visibility, string icon)
        {
            var child = new OzSiteMap(this, name, visibility);
            _children.Add(child);
            return child;
        }

        public OzSiteMap AddChildType(string name, Type type, OzVisibility visibility, string icon, OzSessionType sessionType)
            => AddChildTypeWithInitParam(name, name, type, null, visibility, icon, sessionType);

        public OzSiteMap AddChildTypeWithInitParam(string name, Type type, object[] initParam, OzVisibility visibility, string icon, OzSessionType sessionType)
            => AddChildTypeWithInitParam(name, name, type, initParam, visibility, icon, sessionType);

        /// <summary>
        /// Adds a page whose "Main" component holds one component of the type for each session.
        /// </summary>
        public OzSiteMap AddChildTypeWithInitParam(string name, string displayTitle, Type type, object[] initParam, OzVisibility visibility, string icon, OzSessionType sessionType)
        {
            var page = AddChild(name, visibility, icon);
            page.DisplayTitle = displayTitle;
            var main = (OzGPC_SessionContainer)Activator.CreateInstance(typeof(OzGPC_SessionContainer<>).MakeGenericType(type));
            main.InitParam = initParam;
            main.OperationMode = sessionType;
            page._components["Main"] = main;
            return page;
        }

        /// <summary>
        /// The first page registered under the full name, or null.
        /// </summary>
        public OzSiteMap FindPage(string fullName)
        {
            if (IsPage && FullName == fullName)
                return this;
            return _children.Select(c => c.FindPage(fullName)).FirstOrDefault(p => null != p);
        }
    }

    public class OzWebserverGui
    {
        public static OzWebserverGui Instance { get; } = new OzWebserverGui();
        public OzGui Gui { get; } = new OzGui();
    }

    public class OzGui
    {
        private readonly Dictionary<string, Func<string, OzHttpRequestParamsBasic, OzHttpRedirectionEntry>> _redirections =
            new Dictionary<string, Func<string, OzHttpRequestParamsBasic, OzHttpRedirectionEntry>>();

        public void Redirect(string pageName, Func<string, OzHttpRequestParamsBasic, OzHttpRedirectionEntry> redirection)
            => _redirections[pageName] = redirection;

        /// <summary>
        /// The name of the page to serve for a request of pageName, after its registered redirection.
        /// </summary>
        public string Resolve(string pageName, OzHttpRequestParamsBasic request)
            => _redirections.TryGetValue(pageName, out var redirection) ? redirection(pageName, request).PageName : pageName;
    }

    /// <summary>
    /// The page to serve in place of the one asked for; the host serves it without a browser redirect.
    /// </summary>
    public class OzHttpRedirectionEntry
    {
        public OzHttpRedirectionEntry(string pageName, OzHttpRedirectType redirectType = OzHttpRedirectType.None) { PageName = pageName; }
        public string PageName { get; }
    }

    public class OzHttpRequestParamsBasic
    {
        public OzHttpSession Session { get; set; }
        public OzHttpDownloadMode DownloadMode { get; set; }
    }

    public class OzHttpRequestParams : OzHttpRequestParamsBasic
    {
        public HttpListenerContext Context { get; set; }
        public NameValueCollection Query { get; set; } = new NameValueCollection();
        public OzHttpResp Response { get; } = new OzHttpResp();
    }

    public class OzHttpResp
    {
        public string NavigateURL { get; private set; }
        public void NavigateTo(string url) => NavigateURL = url;
    }

    public class OzAjaxUpdateArgs { public OzAjaxUpdateArgs(OzHttpResp response) { Response = response; } public OzHttpResp Response { get; } }

    /// <summary>
    /// A browser session: its signed-in host user, its user agent and its persistent data.
    /// </summary>
    public class OzHttpSession
    {
        private readonly Dictionary<string, string> _persistentData = new Dictionary<string, string>();
        public OzHttpSession(string userAgent) { UserAgent = userAgent ?? ""; }
        public string ID { get; } = Guid.NewGuid().ToString("N");
        public string UserID { get; set; }
        public string UserAgent { get; }
        public bool IsOurEmbeddedBrowser() => UserAgent.Contains("CEF");
        public bool IsMobileChatUser() => UserAgent.Contains("Mobile");
        public bool TryGetPersistentSessionData(string key, out string value) => _persistentData.TryGetValue(key, out value);
        public void SetPersistentSessionData(string key, string value) => _persistentData[key] = value;
    }

    public static class OzFeatureWebserver
    {
        /// <summary>
        /// The address the host serves on; the host sets it when it starts.
        /// </summary>
        public static string GuiURL { get; set; }
        public static string GetGuiURL() => GuiURL;
    }

    public static class OzFeatureMyComputer
    {
        public static string StationID => Environment.MachineName;
        public static Version MasterVersion => typeof(OzFeatureMyComputer).Assembly.GetName().Version;
    }

    public class OzFeatureApps
    {
        public static OzFeatureApps Instance { get; } = new OzFeatureApps();
        public string PageName_SystemEvents => "System events";
    }

    public static class OzLogger
    {
        public static void Log(string source, LogLevel level, string text) => Console.WriteLine(source + " " + level + ": " + text);
    }
}
