/*
 * Switches a full-size container between a chat login form and the desktop friend list. On each
 * request, IndexB picks the login source. Our embedded browser uses the session's own user ID, and
 * other clients need a chat login stored in the session's persistent data. Both views are built
 * lazily, kept in fields and reused, and Content changes, followed by Refresh, only when the view
 * actually switches. A successful login through the form moves straight to the friend list, and
 * Dispose unhooks and disposes the login form.
 */
using System;

namespace Ozeki
{
    using System.Collections.Generic;
    public class Page_ChatLogin_ContentSelector : OzGPC_Container
    {
        private enum OzLoginProvider
        {
            SystemLogin = 0,
            ChatLogin = 1
        }

        /// <summary>
        /// Set on every IndexB call before displayContent reads it.
        /// </summary>
        private OzLoginProvider LoginProvider;
        private OzGPC _friendList;
        public const string SessionVarPostfix = "Chat";
        private Page_Login _chatLogin;

        public Page_ChatLogin_ContentSelector()
        {
            setupGUI();
        }

        private void setupGUI()
        {
            CSS.Box.Width = "100%";
            CSS.Box.Height = "100%";
            CSSUpdate();
        }

        public override void IndexB(OzHttpRequestParams r)
        {
            if (r.Session.IsOurEmbeddedBrowser())
                LoginProvider = OzLoginProvider.SystemLogin;
            else
                LoginProvider = OzLoginProvider.ChatLogin;
            displayContent(r);
            base.IndexB(r);
        }

        private void displayContent(OzHttpRequestParams r)
        {
            if (LoginProvider == OzLoginProvider.SystemLogin)
            {
                switchToFriendList(r.Session, r.Session.UserID);
                return;
            }
            // Before the chat login form exists, the login form is shown unless the session already
            // holds a chat login.
            if (null == _chatLogin && !IsLoggedIn(r.Session, out _))
            {
                switchToChatLogin();
                return;
            }
            // Once a login form exists, the stored login decides each time: an entry shows the
            // friend list, and no entry shows the form.
            if (IsLoggedIn(r.Session, out var loggedInUserID))
                switchToFriendList(r.Session, loggedInUserID);
            else
                switchToChatLogin();
        }

        public bool IsLoggedIn(OzHttpSession session, out string loggedInUserID)
        {
            // The persistent session entry under this key holds the chat account's user ID.
            var key = "LoginForm_Chat_ChatAccount";
            return session.TryGetPersistentSessionData(key, out loggedInUserID);
        }

        private void switchToFriendList(OzHttpSession session, string userID)
        {
            // The page is built once, and later calls reuse it whatever userID they pass. Before
            // it is built, the account is marked as conversation host and saved if it was not one
            // already.
            if (null == _friendList || _friendList.GetType() != typeof(Page_ChatForDesktop))
            {
                var account = OzChatAccountManager.Instance.FindChatAccount(userID);
                if (!account.IsConversationHost)
                {
                    account.IsConversationHost = true;
                    OzChatAccountManager.Instance.UpdateItem(account);
                }
                _friendList = new Page_ChatForDesktop(account);
            }
            // Content is replaced and refreshed only on a real switch, so repeated requests for
            // the same view do not refresh it.
            if (null == Content || Content != _friendList)
            {
                Content = _friendList;
                Refresh();
            }
        }

        private void switchToChatLogin()
        {
            if (null == _chatLogin || _chatLogin.GetType() != typeof(Page_Login))
            { 
                // The form uses the "Chat" postfix, submits through Ajax and allows only the
                // simple P2P authentication provider.
                _chatLogin = new Page_Login(SessionVarPostfix, typeof(OzGPC_LoginForChat), true, OzSubmitMode.Ajax);
                _chatLogin.OnLoginSuccess += _chatLogin_OnLoginSuccess;
                _chatLogin.AllowedAuthenticationProviders = new List<Type> { typeof(OzAuthenticationProviderP2PSimple) };
            }
            if (null == Content || Content != _chatLogin)
            {
                Content = _chatLogin;
                Refresh();
            }
        }

        private void _chatLogin_OnLoginSuccess(object sender, OzEventArgs<OzAuthenticationResult, OzHttpSession> e)
        {
            // The user ID is read back from the session carried by the event.
            if (IsLoggedIn(e.Item2, out var loggedInUserID))
                switchToFriendList(e.Item2, loggedInUserID);
        }

        public override void Dispose()
        {
            if (null != _chatLogin)
            {
                // The handler is removed before the form is disposed, so the form keeps no
                // reference to this container.
                _chatLogin.OnLoginSuccess -= _chatLogin_OnLoginSuccess;
                _chatLogin.Dispose();
                _chatLogin = null;
            }
            base.Dispose();
        }
    }
}
