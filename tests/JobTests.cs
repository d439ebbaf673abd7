/*
 * Starts the app once for the whole run and drives it through Program.Handle as a browser would,
 * then checks the returned markup, status codes and shared host state. Host builds each request
 * with a Basic authorization header for a user it created, and AssertInOrder checks that pieces of
 * markup appear in the expected order. The tests share the same static singletons, including the
 * connection manager, the group manager and the started app, so parallel runs are turned off. Each
 * test makes fresh users so that users left by other tests don't change its result.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ozeki
{
    /// <summary>
    /// Starts the app once, as the start does, and sends requests through its request handling.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Counts users across the whole run and is never reset, so every name is new (user1,
        /// user2, …). Because tests run one at a time, the increment needs no locking.
        /// </summary>
        private static int _lastUser;

        static Host()
        {
            Program.Start(8080, Array.Empty<string>());
        }

        /// <summary>
        /// Adds a user with a new name and the password "pw".
        /// </summary>
        public static OzUser NewUser(string fullName = "") => Program.AddUser("user" + ++_lastUser + ":pw:" + fullName);

        /// <summary>
        /// The header encodes "name:pw", for example "user1:pw", which matches the password given
        /// in NewUser. With no session, a new one is used for the request; passing an earlier
        /// Answer's Session keeps that session's state. The default agent contains neither "CEF"
        /// nor "Mobile", so the request counts as an ordinary desktop browser.
        /// </summary>
        public static Program.Answer Get(OzUser user, string query, string agent = "Firefox", string session = null, bool partial = false)
            => Program.Handle("/?" + query, session, "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Name + ":pw")), agent, partial);

        /// <summary>
        /// Passes when the parts occur in the given order and fails on the first part that is
        /// missing or out of order. With no parts it always passes.
        /// </summary>
        public static void AssertInOrder(string body, params string[] parts)
        {
            // Each search starts where the previous part was found, not after it. For body "ABC",
            // the parts "A","C" match at 0 and then 2, but "C","A" fails because the search for
            // "A" starts at 2.
            var index = 0;
            foreach (var part in parts)
                Assert.True((index = body.IndexOf(part, index, StringComparison.Ordinal)) >= 0, part + " is missing or out of order");
        }
    }

    public class JobTests
    {
        /// <summary>
        /// The desktop home page shows the title bar, toolbar, menu and About link in that order.
        /// The embedded client page uses the blue title instead of the desktop title bar, and the
        /// conversation page shows neither title nor toolbar.
        /// </summary>
        [Fact]
        public void Pages_OpenWithTheirTitleToolbarAndMenu()
        {
            var user = Host.NewUser();
            var home = Host.Get(user, "a=Chat/Home").Body;
            Assert.Contains("class=\"Page_ChatForDesktop\"", home);
            Host.AssertInOrder(home, "OzGPC_TitleBarWithX", "OzGPC_Toolbar_Chat", "OzGPC_AppMenu", "?a=Chat%2FAbout");
            foreach (var page in new[] { "Add friend", "Create group", "Advanced", "About", "ChatFriends", "Chat client home", "Chat client add friend",
                "Chat client create group", "Chat client about", "Config", "Chat client conversation" })
                Assert.Equal(200, Host.Get(user, "a=Chat/" + page).Status);
            var embedded = Host.Get(user, "a=Chat/Chat client create group").Body;
            Host.AssertInOrder(embedded, "class=\"bluetitle\"", "OzGPC_ToolbarFor10", "OzGPC_ConversationGroupCreate");
            Assert.DoesNotContain("OzGPC_TitleBarWithX", embedded);
            var conversation = Host.Get(user, "a=Chat/Chat client conversation").Body;
            Assert.Contains("Page_ChatClient_ConversationHost", conversation);
            Assert.DoesNotContain("bluetitle", conversation);
            Assert.DoesNotContain("OzGPC_ToolbarFor10", conversation);
        }

        /// <summary>
        /// The regex needs the title span directly followed by the slogan span inside the title
        /// bar.
        /// </summary>
        [Fact]
        public void Identity_TitleBarAndAboutShowTheAppsLabeling()
        {
            var body = Host.Get(Host.NewUser(), "a=Chat/About").Body;
            Assert.Matches("OzGPC_TitleBarWithX[^>]*><span[^>]*>Chat</span><span[^>]*>Log int to chat with people and devices.</span>", body);
            Host.AssertInOrder(body, "FenreRaIM_desktop.svg", "OZEKI Chat", "Version 1.0.0", "Ozeki Chat is a proper chat application",
                "www.ozeki.example info@evdano.example");
        }

        /// <summary>
        /// The member is put in the Chat group before it reaches the connection manager. Adding it
        /// afterwards must not put it in the group a second time.
        /// </summary>
        [Fact]
        public void NewUsers_GetAGroupMemberEditorAndJoinTheChatGroupOnce()
        {
            var user = Host.NewUser();
            Assert.True(user.PowerHost.HasPower<OzPowerGroupMemberEditor>());
            Assert.Single(OzUserGroupManager.Instance.GroupChat.Members, m => m == user);
            var member = new OzUser { Name = "member" };
            OzUserGroupManager.Instance.AddToGroup("Chat", member);
            OzConnectionManager.Instance.Add(member);
            Assert.Single(OzUserGroupManager.Instance.GroupChat.Members, m => m == member);
        }

        [Fact]
        public void NewUsers_NonUsersAndUsersAddedAfterStopAreLeftAlone()
        {
            Host.NewUser();
            // A plain OzC is not an OzUser. The item manager gives it the next number as its ID.
            var item = new OzC();
            OzConnectionManager.Instance.Add(item);
            Assert.False(OzUserGroupManager.Instance.IsGroupMember("Chat", item.ID));
            // Stops the shared app. The finally block restarts it, so later tests still find it
            // running even if an assertion here fails.
            FenreRaChat.Instance.Stop();
            try
            {
                var late = Host.NewUser();
                Assert.False(late.PowerHost.HasPower<OzPowerGroupMemberEditor>());
                Assert.False(OzUserGroupManager.Instance.IsGroupMember("Chat", late.ID));
                Assert.Equal(403, Host.Get(late, "a=Chat/Home").Status);
            }
            finally
            {
                FenreRaChat.Instance.Start();
            }
        }

        /// <summary>
        /// "CEF" marks the embedded browser and "Mobile" a mobile chat user, through the session's
        /// user-agent checks. Both get client pages, even for "Home" given without the Chat prefix.
        /// </summary>
        [Fact]
        public void Redirects_SendEmbeddedBrowserAndMobilePageLoadsToChatClientPages()
        {
            var user = Host.NewUser();
            Assert.Contains("<title>Chat client home</title>", Host.Get(user, "a=Home", "CEF").Body);
            Assert.Contains("<title>Chat client home</title>", Host.Get(user, "a=Chat/Home", "Mobile").Body);
            Assert.Contains("<title>Chat client add friend</title>", Host.Get(user, "a=Chat/Add friend", "Mobile").Body);
            Assert.Contains("<title>Chat client about</title>", Host.Get(user, "a=Chat/About", "CEF").Body);
        }

        /// <summary>
        /// Redirects apply only to full page loads from those agents and only to some pages.
        /// Firefox, partial updates and Advanced keep the page that was asked for.
        /// </summary>
        [Fact]
        public void Redirects_KeepOtherBrowsersOtherPagesAndPartialUpdates()
        {
            var user = Host.NewUser();
            Assert.Contains("<title>About Ozeki Chat</title>", Host.Get(user, "a=Chat/About", "Firefox").Body);
            Assert.Contains("<title>About Ozeki Chat</title>", Host.Get(user, "a=Chat/About", "CEF", partial: true).Body);
            Assert.Contains("<title>Advanced</title>", Host.Get(user, "a=Chat/Advanced", "CEF").Body);
        }

        [Fact]
        public void ChatClientHome_EmbeddedBrowserGetsItsUsersChatAsConversationHost()
        {
            var user = Host.NewUser();
            Assert.Contains(">Chat of " + user.Name + "<", Host.Get(user, "a=Chat/Chat client home", "CEF").Body);
            Assert.True(OzChatAccountManager.Instance.FindChatAccount(user.ID).IsConversationHost);
        }

        /// <summary>
        /// Reuses the form's session so that a failed and then a successful sign-in, and a later
        /// plain load, all see the same state.
        /// </summary>
        [Fact]
        public void ChatClientHome_OtherBrowsersSignInToAChatAccount()
        {
            var user = Host.NewUser();
            var chatUser = Host.NewUser();
            var form = Host.Get(user, "a=Chat/Chat client home", "Mobile");
            Assert.Contains("name=\"password\"", form.Body);
            var wrong = Host.Get(user, "a=Chat/Chat client home&username=" + chatUser.Name + "&password=nope", "Mobile", form.Session).Body;
            Host.AssertInOrder(wrong, "name=\"password\"", "Wrong user name or password.");
            var good = Host.Get(user, "a=Chat/Chat client home&username=" + chatUser.Name + "&password=pw", "Mobile", form.Session).Body;
            Assert.Contains(">Chat of " + chatUser.Name + "<", good);
            Assert.Contains(">Chat of " + chatUser.Name + "<", Host.Get(user, "a=Chat/Chat client home", "Mobile", form.Session).Body);
            // A new session holding a saved chat account ID under the login key lets IndexB pick
            // the desktop chat page directly, without the form.
            var saved = new OzHttpRequestParams { Session = new OzHttpSession("Mobile") };
            saved.Session.SetPersistentSessionData("LoginForm_Chat_ChatAccount", chatUser.ID);
            var fresh = new Page_ChatLogin_ContentSelector();
            fresh.IndexB(saved);
            Assert.IsType<Page_ChatForDesktop>(fresh.Content);
        }

        /// <summary>
        /// Another user's Config visit creates an availability with "Other agent". The About page
        /// must list only the viewer's own entry, shown as "ID: agent".
        /// </summary>
        [Fact]
        public void About_ShowsTheStationAndOnlyTheViewersAvailabilities()
        {
            var viewer = Host.NewUser("Viewer Full");
            Host.Get(Host.NewUser(), "a=Chat/Config", "Other agent");
            var body = Host.Get(viewer, "a=Chat/About", "Viewer agent").Body;
            Host.AssertInOrder(body, ">Chat</span>", "Ozeki Chat is a proper chat application", "Station ID: " + OzFeatureMyComputer.StationID,
                "class=\"OzGPC_StationID\"", "href=\"http://localhost:8080/\"", "Ozeki Desktop", "Under the hood", "www.ozeki.example",
                ">Viewer Full</span>", ">" + viewer.ID + ": Viewer agent<");
            Assert.DoesNotContain("Other agent", body);
        }

        /// <summary>
        /// The later user signs in on the first user's session and has an empty full name, so the
        /// tab shows name@localhost and nothing from the first viewer.
        /// </summary>
        [Fact]
        public void About_TabTitleFallsBackToNameAtDomainAndFollowsALaterViewer()
        {
            var first = Host.NewUser("First Viewer");
            var later = Host.NewUser();
            var session = Host.Get(first, "a=Chat/About", "First agent").Session;
            var body = Host.Get(later, "a=Chat/About", session: session).Body;
            Assert.Contains(">" + later.Name + "@localhost</span>", body);
            Assert.DoesNotContain("First", body);
            Assert.Equal(2, Regex.Matches(body, "class=\"OzGPC_TabItem\"").Count);
        }

        [Fact]
        public void Advanced_ShowsFriendshipsTabsASeparatorThenEvents()
        {
            var body = Host.Get(Host.NewUser(), "a=Chat/Advanced").Body;
            Host.AssertInOrder(body, ">Friendships</h2>", ">Friendhips</span>", ">Friends</span>", ">Availabilities</span>", "<hr", ">Events</h2>");
        }

        /// <summary>
        /// The apostrophes in the window.location handlers come out HTML-encoded as &amp;#39;.
        /// </summary>
        [Fact]
        public void Config_RowsGoToSystemSettingsAndEvents()
        {
            var body = Host.Get(Host.NewUser(), "a=Chat/Config", "CEF").Body;
            Host.AssertInOrder(body, ">Config</h2>", "window.location=&#39;/?a=System settings&#39;",
                "window.location=&#39;/?a=" + OzFeatureApps.Instance.PageName_SystemEvents + "&#39;");
        }

        [Fact]
        public void EmbeddedBrowserTitle_ShowsTheTitleBarInARowAndHidesTheToggle()
        {
            var body = Host.Get(Host.NewUser(), "a=Chat/Chat client add friend", "CEF").Body;
            Assert.Matches("class=\"bluetitle\"[^>]*><div[^>]*class=\"OzGPC_TitleBar\" data-orientation=\"Row\"><span[^>]*>Chat</span>", body);
            Assert.Matches("class=\"OzGPC_ToolbarShowHide\"><button[^>]*style=\"display:none;\"", body);
        }

        /// <summary>
        /// Creates a group through the Create group query, then selects it from the list. The
        /// answer is a 302 whose Location carries the group's ID.
        /// </summary>
        [Fact]
        public void MobileConversationList_PickingAConversationGoesHome()
        {
            var user = Host.NewUser();
            Host.Get(user, "a=Chat/Create group&name=Team of " + user.Name);
            var team = OzConversationManagerLocal.Instance.Items.Single(c => c.Name == "Team of " + user.Name);
            Assert.Contains(">Team of " + user.Name + "<", Host.Get(user, "a=Chat/ChatFriends").Body);
            var picked = Host.Get(user, "a=Chat/ChatFriends&select=" + team.ID);
            Assert.Equal((302, "?a=Home&convid=" + team.ID), (picked.Status, picked.Location));
        }

        /// <summary>
        /// Calls IndexB directly, without Handle, and reads the target from the response's
        /// NavigateURL.
        /// </summary>
        [Fact]
        public void MobileFriendList_ClickingAFriendGoesHome()
        {
            var friend = Host.NewUser();
            var request = new OzHttpRequestParams { Session = new OzHttpSession("Mobile") };
            request.Query["friend"] = friend.ID;
            new Page_ChatFriendsMobile().IndexB(request);
            Assert.Equal("?a=Home&Friend=" + friend.ID, request.Response.NavigateURL);
        }
    }
}
