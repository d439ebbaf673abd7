/*
 * A tab control for the Chat About page. The labeling constructor adds a "Chat" tab holding
 * ChatClientApp_About, and each request adds or refreshes a second tab listing the current user's
 * availabilities. The grid is rebuilt only when the session's user differs from the one last seen.
 * The second tab object is created once and then reused with a new title and content.
 */
using System.Collections.Generic;

namespace Ozeki
{
    public class Page_ChatClientApp_About : OzGPC_TabControl
    {
        private OzUser _localUser;
        private OzGPC_Label _tabTitle;
        private OzGPC_TabItem _remoteTab;
        public Page_ChatClientApp_About()
        {
            CSS.Box.Width = "100%";
            CSSUpdate();
        }

        protected override List<OzHtmlHead> HeadElements()
        {
            var list = base.HeadElements();
            list.Add(new OzHtmlHead_CSS("chataboutpage.css"));
            return list;
        }

        public Page_ChatClientApp_About(FenreRaLabeling appLabeling) : this()
        {
            var appAbout = new ChatClientApp_About(appLabeling);
            var tab = new OzGPC_TabItem("Chat", appAbout)
            {
                CSS = { Box = { MinWidth = "300px", Height = "100%" } }
            };
            tab.CSSUpdate();
            AddTab(tab);
        }

        public override void IndexB(OzHttpRequestParams r)
        {
            // The user is looked up from the session's user ID on each request, and a user other
            // than _localUser triggers a new grid.
            var user = OzConnectionManager.Instance[r.Session.UserID] as OzUser;
            if (null == _localUser || _localUser != user)
            {
                _localUser = user;
                var grid = createAvailabilityGridForCurrentUser(user);
                updateAvailabilityTab(user, grid);
            }
            base.IndexB(r);
        }

        private OzGPC createAvailabilityGridForCurrentUser(OzUser localUser)
        {
            // The grid shows only the availability entries whose ConnectionID equals the user's
            // ID; its row checkboxes and filter checkboxes are hidden and its filters are cleared.
            var grid = new OzGPC_ItemManagerView<OzAvailability>(OzAvailabilityManagerOfClient.Instance,
                x => x.ConnectionID == localUser.ID)
            {
                Grid =
                {
                    Display = { CheckboxColumnVisible = OzVisibility.Hidden }
                }
            };
            grid.Grid.FilterManager.Clear();
            grid.Grid.FilterManager.CheckBoxesVisible = OzVisibility.Hidden;
            grid.IsResponsive = true;
            return grid;
        }

        private void updateAvailabilityTab(OzUser localUser, OzGPC grid)
        {
            string title;
            // Falls back to name@domain when FullName is empty, for example Name "user1" and
            // Domain "srv" give "user1@srv".
            if (!string.IsNullOrEmpty(localUser.FullName))
                title = localUser.FullName;
            else
                title = localUser.Name + "@" + localUser.Domain;
            if (null == _remoteTab)
            {
                _tabTitle = new OzGPC_Label(title);
                _remoteTab = new OzGPC_TabItem(_tabTitle, grid)
                {
                    CSS = { Box = { MinWidth = "300px", Height = "100%" } }
                };
                _remoteTab.CSSUpdate();
                AddTab(_remoteTab);
            }
            else
            {
                _tabTitle.Text = title;
                _remoteTab.Content = grid;
            }
        }
    }
}
