// Stand-in for the host's chat extension (not its real code): chat items and managers, views, login.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ozeki
{
    public enum OzAdminType { ReadOnly }
    public enum OzSubmitMode { Ajax }

    public class OzAvailability : OzItem
    {
        public string ConnectionID { get; set; }
        public string Status { get; set; }
        public override string ToString() => ConnectionID + ": " + Status;
    }

    public class OzConversation : OzItem { public string Name { get; set; } public override string ToString() => Name; }
    public class OzFriend : OzItem { public string Name { get; set; } public override string ToString() => Name; }
    public class OzChatAccount : OzItem { public bool IsConversationHost { get; set; } }
    public class OzAvailabilityManagerOfClient : OzItemManager<OzAvailability> { public static OzAvailabilityManagerOfClient Instance { get; } = new OzAvailabilityManagerOfClient(); }
    public class OzConversationManagerLocal : OzItemManager<OzConversation> { public static OzConversationManagerLocal Instance { get; } = new OzConversationManagerLocal(); }

    /// <summary>
    /// Chat accounts have the ID of the user they belong to.
    /// </summary>
    public class OzChatAccountManager : OzItemManager<OzChatAccount>
    {
        public static OzChatAccountManager Instance { get; } = new OzChatAccountManager();
        public OzChatAccount FindChatAccount(string userID) => this[userID] ?? Add(new OzChatAccount { ID = userID });
    }

    /// <summary>
    /// The chat view of an account; without one, of the session's user, found when a request comes.
    /// </summary>
    public class Page_ChatForDesktop : OzGPC
    {
        private readonly bool _ofSessionUser;
        public Page_ChatForDesktop() { _ofSessionUser = true; }
        public Page_ChatForDesktop(OzChatAccount account) { show(account); }

        public override void IndexB(OzHttpRequestParams r)
        {
            if (_ofSessionUser)
                show(OzChatAccountManager.Instance.FindChatAccount(r.Session.UserID));
            base.IndexB(r);
        }

        private void show(OzChatAccount account) => Text = "Chat of " + ((OzConnectionManager.Instance[account.ID] as OzUser)?.Name ?? account.ID);
    }

    /// <summary>
    /// Links to items, each to the page it was served on with param=ID. A request with param
    /// calls OnLinkClicked with that item.
    /// </summary>
    public abstract class OzGPC_ChatLinkList<T> : OzGPC where T : OzItem
    {
        private readonly string _param;
        private string _pageName;
        protected OzGPC_ChatLinkList(string param) { _param = param; }
        internal abstract IEnumerable<T> ListItems();
        internal abstract void OnLinkClicked(OzEventArgs<OzAjaxUpdateArgs, T> e);

        public override void IndexB(OzHttpRequestParams r)
        {
            _pageName = r.Query["a"];
            var item = ListItems().FirstOrDefault(x => x.ID == r.Query[_param]);
            if (null != item)
                OnLinkClicked(new OzEventArgs<OzAjaxUpdateArgs, T>(new OzAjaxUpdateArgs(r.Response), item));
            base.IndexB(r);
        }

        public override void Render(StringBuilder html, List<OzHtmlHead> head, OzHttpSession session)
        {
            Items.Clear();
            foreach (var item in ListItems())
                Items.Add(new OzGPC_Hyperlink("?a=" + Uri.EscapeDataString(_pageName ?? "") + "&" + _param + "=" + item.ID, new OzGPC_Label(item.ToString()), OzTargetPage.None));
            base.Render(html, head, session);
        }
    }

    public class OzGPC_ChatConversationsDesktop : OzGPC_ChatLinkList<OzConversation>
    {
        public OzGPC_ChatConversationsDesktop() : base("select") { }
        internal override IEnumerable<OzConversation> ListItems() => OzConversationManagerLocal.Instance.Items;
        internal override void OnLinkClicked(OzEventArgs<OzAjaxUpdateArgs, OzConversation> e) => ConversationList_OnConversationSelected(this, e);
        protected virtual void ConversationList_OnConversationSelected(object sender, OzEventArgs<OzAjaxUpdateArgs, OzConversation> e) { }
    }

    /// <summary>
    /// The friends are the users of the connection manager.
    /// </summary>
    public class OzGPC_ChatFriendsDesktop : OzGPC_ChatLinkList<OzFriend>
    {
        public OzGPC_ChatFriendsDesktop() : base("friend") { }
        internal override IEnumerable<OzFriend> ListItems() => OzConnectionManager.Instance.Items.OfType<OzUser>().Select(u => new OzFriend { ID = u.ID, Name = u.Name });
        internal override void OnLinkClicked(OzEventArgs<OzAjaxUpdateArgs, OzFriend> e) => FriendList_OnFriendLinkClicked(this, e);
        protected virtual void FriendList_OnFriendLinkClicked(object sender, OzEventArgs<OzAjaxUpdateArgs, OzFriend> e) { }
    }

    public class Page_ChatServer_FriendsAtClient : OzGPC_ChatFriendsDesktop { }
    public class Page_ChatServer_FriendshipsAtClient : OzGPC { public Page_ChatServer_FriendshipsAtClient() { Text = "Friendships"; } }
    public class Page_Chat_EventsTab : OzGPC { public Page_Chat_EventsTab() { Text = "Chat events"; } }
    public class Page_ChatClient_ConversationHost : OzGPC { public Page_ChatClient_ConversationHost() { Text = "Conversation host"; } }

    /// <summary>
    /// A form with a text field for each name, sent back to the page it was served on.
    /// </summary>
    public class OzGPC_Form : OzGPC
    {
        private readonly OzGPC_TextBox _pageName = new OzGPC_TextBox { Name = "a", Type = "hidden" };

        public OzGPC_Form(params string[] fields)
        {
            Tag = "form";
            Items.Add(_pageName);
            Items.AddRange(fields.Select(f => new OzGPC_TextBox { Name = f, Type = "password" == f ? f : "text" }));
            Items.Add(new OzGPC_Button("OK"));
        }

        public override void IndexB(OzHttpRequestParams r)
        {
            _pageName.Value = r.Query["a"];
            base.IndexB(r);
        }
    }

    public class OzGPC_LoginForChat : OzGPC_Form { public OzGPC_LoginForChat() : base("username", "password") { } }
    public class OzAuthenticationResult { public OzAuthenticationResult(string userID) { UserID = userID; } public string UserID { get; } }
    public abstract class OzAuthenticationProvider { public abstract OzAuthenticationResult Authenticate(string userName, string password); }

    /// <summary>
    /// Checks the name and password against the connection manager's users; null when they fail.
    /// </summary>
    public class OzAuthenticationProviderP2PSimple : OzAuthenticationProvider
    {
        public override OzAuthenticationResult Authenticate(string userName, string password)
        {
            var user = OzConnectionManager.Instance.Items.OfType<OzUser>().FirstOrDefault(u => u.Name == userName && u.Password == password);
            return null == user ? null : new OzAuthenticationResult(user.ID);
        }
    }

    /// <summary>
    /// Shows a login form. A request with username and password is checked by the allowed
    /// providers: on success the user's ID is stored in the session's persistent data and
    /// OnLoginSuccess is raised; on failure the form shows an error.
    /// </summary>
    public class Page_Login : OzGPC
    {
        private readonly string _sessionKey;
        private readonly OzGPC_Label _error = new OzGPC_Label("");

        public Page_Login(string sessionVarPostfix, Type formType, bool persistent, OzSubmitMode submitMode)
        {
            _sessionKey = "LoginForm_" + sessionVarPostfix + "_ChatAccount";
            Items.Add((OzGPC)Activator.CreateInstance(formType));
            Items.Add(_error);
        }

        public event EventHandler<OzEventArgs<OzAuthenticationResult, OzHttpSession>> OnLoginSuccess;
        public List<Type> AllowedAuthenticationProviders { get; set; } = new List<Type>();

        public override void IndexB(OzHttpRequestParams r)
        {
            base.IndexB(r);
            var userName = r.Query["username"];
            if (null == userName)
                return;
            var result = AllowedAuthenticationProviders
                .Select(t => ((OzAuthenticationProvider)Activator.CreateInstance(t)).Authenticate(userName, r.Query["password"]))
                .FirstOrDefault(x => null != x);
            _error.Text = null == result ? "Wrong user name or password." : "";
            if (null == result)
                return;
            r.Session.SetPersistentSessionData(_sessionKey, result.UserID);
            OnLoginSuccess?.Invoke(this, new OzEventArgs<OzAuthenticationResult, OzHttpSession>(result, r.Session));
        }
    }
}

namespace Ozeki.Ext.P2P
{
    public class OzGPC_ChatSearch : OzGPC
    {
        public OzGPC_ChatSearch() { Text = "Chat search"; }
        public OzGPC_ChatSearch(string appName) : this() { }
    }

    /// <summary>
    /// A form whose request with name adds a conversation of that name.
    /// </summary>
    public class OzGPC_ConversationGroupCreate : OzGPC_Form
    {
        public OzGPC_ConversationGroupCreate() : base("name") { }
        public OzGPC_ConversationGroupCreate(string appName) : this() { }

        public override void IndexB(OzHttpRequestParams r)
        {
            if (!string.IsNullOrEmpty(r.Query["name"]))
                OzConversationManagerLocal.Instance.Add(new OzConversation { Name = r.Query["name"] });
            base.IndexB(r);
        }
    }
}
