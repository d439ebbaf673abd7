/*
 * Defines the Chat application object, a lazily created singleton that the loader can replace,
 * together with its product data, page tree and start and stop behaviour. CreatePages builds a
 * hidden sitemap branch limited to administrators and chat users. It adds menu pages for the
 * desktop GUI first, then a hidden set of "Chat client ..." pages for the embedded browser.
 * CaptureHomeForEmbeddedBrowsers registers a callback that reroutes file requests for home, add
 * friend and about to those pages when they come from embedded-browser or mobile-chat sessions.
 * While the app runs, it listens for added connections and enrols each new user in the Chat group.
 */
using Ozeki.Common;
using Ozeki.Ext.P2P;

namespace Ozeki
{
    [System.Runtime.Serialization.DataContract(Name = "FenreRaChat", Namespace = "Ozeki")]
    public class FenreRaChat : FenreRa
    {
        /// <summary>
        /// Set both by the Instance getter and by PerformInitLoadedOrCreated2; the latter
        /// overwrites any lazily created instance.
        /// </summary>
        private static FenreRaChat _instance;
        /// <summary>
        /// Used both when registering redirects and as case labels in redirectForEmbeddedBrowser,
        /// so each registered path has a matching case.
        /// </summary>
        private const string _homeRedirect = "Chat/Home";
        private const string _friendRedirect = "Chat/Add friend";
        private const string _aboutRedirect = "Chat/About";
        public const string Desktop_icon = "FenreRaChat_desktop.svg";
        public const string ApplicationName = "Chat";
        public const string PageName_Friends = "ChatFriends";
        public const string PageName_CEFHome = "ChatCEFHome";
        public const string PageName_AddFriend = "Add friend";
        public const string PageName_CreateGroup = "Create group";

        /// <summary>
        /// If a browser requests for Home with params, that should redirect for Home
        /// wherethe presentation should not be original desktop style home, but CEF browser copatible home
        /// </summary>
        public void CaptureHomeForEmbeddedBrowsers()
        {
            // Plain "Home" is captured as well as the chat-prefixed path, and both lead to the
            // same target.
            OzWebserverGui.Instance.Gui.Redirect("Home", redirectForEmbeddedBrowser);
            OzWebserverGui.Instance.Gui.Redirect(_homeRedirect, redirectForEmbeddedBrowser);
            OzWebserverGui.Instance.Gui.Redirect(_friendRedirect, redirectForEmbeddedBrowser);
            OzWebserverGui.Instance.Gui.Redirect(_aboutRedirect, redirectForEmbeddedBrowser);
        }

        /// <summary>
        /// Only file-mode requests are rewritten. Any other download mode, and any session that is
        /// neither our embedded browser nor a mobile chat user, gets an entry pointing back at the
        /// requested page. Example: a file request for "Chat/About" from the embedded browser
        /// yields "Chat/Chat client about".
        /// </summary>
        private OzHttpRedirectionEntry redirectForEmbeddedBrowser(string pageName, OzHttpRequestParamsBasic req)
        {
            if (OzHttpDownloadMode.File != req.DownloadMode)
                return new OzHttpRedirectionEntry(pageName);
            var ses = req.Session;
            if (ses.IsOurEmbeddedBrowser() || ses.IsMobileChatUser())
            {
                switch (pageName)
                {
                    case "Home":
                    case _homeRedirect:
                        // The targets are created with OzHttpRedirectType.None, unlike the
                        // fallback entries, which use the constructor's default type.
                        return new OzHttpRedirectionEntry("Chat/Chat client home",
                            OzHttpRedirectType.None);
                    case _friendRedirect:
                        return new OzHttpRedirectionEntry("Chat/Chat client add friend",
                            OzHttpRedirectType.None);
                    case _aboutRedirect:
                        return new OzHttpRedirectionEntry("Chat/Chat client about",
                            OzHttpRedirectType.None);
                }
            }
            // Also reached for page names that match no case.
            return new OzHttpRedirectionEntry(pageName);
        }

        /// <summary>
        /// Double-checked locking: the outer null check avoids taking sync on every read, and the
        /// inner one stops two threads that both saw null from each creating an instance.
        /// </summary>
        public static FenreRaChat Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (sync)
                    {
                        if (null == _instance)
                        {
                            _instance = new FenreRaChat();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Private, so outside code reaches the app only through Instance.
        /// </summary>
        private FenreRaChat()
        {
        }

        protected sealed override void PerformInitLoadedOrCreated2(OzCreateAction createAction)
        {
        	// The object the framework loaded or created becomes the singleton, so Instance
        	// returns it from then on.
        	_instance = this;
        }

        public override string ProductCode { get { return "OZ2CHT"; } }
        public override string AppName { get { return ApplicationName; } }

        public override string Slogen
        {
            get
            {
                return "Log int to chat with people and devices.";
            }
        }

        public override string Icon { get { return Desktop_icon; } }

        public override OzMessagingModeType MessagingMode { get { return OzMessagingModeType.P2PCooperation; } }

        /// <summary>
        /// StartApp and StopApp are a pair: StopApp removes the handler added here, and new users
        /// are enrolled only while it is subscribed.
        /// </summary>
        protected override void StartApp()
        {
            subscribeForNewUserCreated();
        }

        protected override void StopApp()
        {
            unsubscribeFromNewUserCreated();
        }

        private void subscribeForNewUserCreated()
        {
            OzConnectionManager.Instance.OnItemAdded += Instance_OnItemAdded;
        }

        private void unsubscribeFromNewUserCreated()
        {
            OzConnectionManager.Instance.OnItemAdded -= Instance_OnItemAdded;
        }

        private void Instance_OnItemAdded(object sender, OzEventArgs<OzC> e)
        {
            // Only users are handled; other added connection items are ignored.
            if (!(e.Item is OzUser)) return;
            // The group member editor power is created through the power selector, and only when
            // the user lacks the editor and has a selector.
            if (!e.Item.PowerHost.HasPower<OzPowerGroupMemberEditor>() && e.Item.PowerHost.HasPower<OzPowerPowerSelector>())
                e.Item.PowerHost.GetPower<OzPowerPowerSelector>().CreatePower(typeof(OzPowerGroupMemberEditor));
            // The membership check keeps a user who is already in the Chat group from being added
            // again.
            if (!OzUserGroupManager.Instance.IsGroupMember(ApplicationName, e.Item.ID))
                OzUserGroupManager.Instance.AddToGroup(ApplicationName, e.Item);
        }

        #region Create pages

        public override void CreatePages()
        {
            // The branch is hidden and has an empty icon; access is granted to the administrators
            // and chat groups.
            AppSitemap = OzSiteMap.Instance.AddChild(AppName, OzVisibility.Hidden, "");
            AppSitemap.Prefix = AppName;
            AppSitemap.AllowedUserGroups.Add(OzUserGroupManager.Instance.GroupAdministrators);
            AppSitemap.AllowedUserGroups.Add(OzUserGroupManager.Instance.GroupChat);

            // Title and toolbar are session containers that receive this app object as their init
            // parameter.
            AppSitemap.SetTitle(new OzGPC_SessionContainer<OzGPC_TitleBarWithX> { InitParam = new object[] { this } });
            AppSitemap.SetToolbar(new OzGPC_SessionContainer<OzGPC_Toolbar_Chat>{InitParam = new object[] {this}});
            AppSitemap.SetMenu(new OzGPC_AppMenu(CreateMenu()));

            // Desktop pages are added before the CEF pages, so they come first among AppSitemap's
            // children.
            this.addPages();
            this.addPagesForCEF();
        }

        private void addPages()
        {
            // The File and Help branches show in the menu only for administrators, and their
            // children are menu items tagged for CEF sessions.
            var pageGSN_File = AppSitemap.AddChild("File", OzVisibility.Menu_OnlyAdmin, "");
            pageGSN_File.AddChildType("Home", typeof(Page_ChatForDesktop), OzVisibility.Menu, "home.svg", 
                OzSessionType.CEF);
            pageGSN_File.AddChildType("Home", typeof(Page_ChatLogin_ContentSelector), OzVisibility.Menu, "home.svg",
                OzSessionType.CEF);
            pageGSN_File.AddChildTypeWithInitParam(PageName_AddFriend,
                typeof(OzGPC_ChatSearch), new object[] { ApplicationName }, OzVisibility.Menu, "AddFriend_icon.svg",
                OzSessionType.CEF);
            pageGSN_File.AddChildTypeWithInitParam(PageName_CreateGroup, typeof(OzGPC_ConversationGroupCreate),
                new object[] { ApplicationName }, OzVisibility.Menu, "users3plus.svg", OzSessionType.CEF);
            pageGSN_File.AddChildType("Advanced", typeof(Page_ChatClient_Advanced), OzVisibility.Menu, "Cog_TypeIcon.svg",
                OzSessionType.CEF);
            
            var pageGSN_Help = AppSitemap.AddChild("Help", OzVisibility.Menu_OnlyAdmin, "");
            pageGSN_Help.AddChildTypeWithInitParam("About", "About Ozeki Chat", typeof(Page_ChatClientApp_About),
                new object[] { FenreRaLabeling_ChatClient.Instance },
                OzVisibility.Menu, "OzekiLogo_top_menu.svg", OzSessionType.CEF);

            // A hidden page reached by the name PageName_Friends rather than through the menu.
            AppSitemap.AddChildType(PageName_Friends, typeof(Page_ChatConversationsMobile), OzVisibility.Hidden, "", OzSessionType.CEF);
        }

        private void addPagesForCEF()
        {
            // The CEF branch gets its own CEF-mode title and toolbar and an empty status bar, all
            // set on the branch itself.
            var title = new OzGPC_SessionContainer<OzGPC_ChatClientTitle>()
            {
                OperationMode = OzSessionType.CEF
            };
            var pageGSN_Main = AppSitemap.AddChild(PageName_CEFHome, OzVisibility.Hidden, "");
            pageGSN_Main.PageLayout = new OzGPL_Default();
            pageGSN_Main.SetTitle(title);
            var toolbar = new OzGPC_SessionContainer<OzGPC_ToolbarFor10>{OperationMode = OzSessionType.CEF};
            pageGSN_Main.SetToolbar(toolbar);
            pageGSN_Main.SetStatusbar(new OzGPC_Null());

            // The page's "Main" component is cast to a session container so that its mode can be
            // set to CEF; the null check covers a component that is missing or of another type.
            var home = pageGSN_Main.AddChildType("Chat client home", typeof(Page_ChatLogin_ContentSelector), OzVisibility.Hidden, "",
                OzSessionType.CEF).GetComponent("Main") 
            as OzGPC_SessionContainer<Page_ChatLogin_ContentSelector>;
            if (null != home)
                home.OperationMode = OzSessionType.CEF;

            pageGSN_Main.AddChildType("Chat client add friend", typeof(OzGPC_ChatSearch), OzVisibility.Hidden, "",
                OzSessionType.CEF);
            pageGSN_Main.AddChildType("Chat client create group", typeof(OzGPC_ConversationGroupCreate), 
                OzVisibility.Hidden, "", OzSessionType.CEF);
            pageGSN_Main.AddChildTypeWithInitParam("Chat client about", typeof(Page_ChatClientApp_About),
                new object[] { FenreRaLabeling_ChatClient.Instance },
                OzVisibility.Hidden, "", OzSessionType.CEF);
            pageGSN_Main.AddChildType("Config", typeof(OzGPC_ConfigList), OzVisibility.Hidden, "", OzSessionType.CEF);
            // Unlike its hidden siblings, the conversation page is a menu item, and its title,
            // toolbar and status bar are replaced with OzGPC_Null.
            var conversationPage = pageGSN_Main.AddChildType("Chat client conversation", typeof(Page_ChatClient_ConversationHost), OzVisibility.Menu, "ChatClient_top_menu.png",
                OzSessionType.CEF);
            conversationPage.SetTitle(new OzGPC_Null());
            conversationPage.SetToolbar(new OzGPC_Null());
            conversationPage.SetStatusbar(new OzGPC_Null());
        }

        #endregion Create pages

        #region Thread sync

        /// <summary>
        /// Lock for the Instance getter; it is static, so all callers share one lock.
        /// </summary>
        private static readonly object sync = new object();

        #endregion Thread sync
    }
}
