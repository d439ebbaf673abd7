/*
 * A top-positioned tab control for the chat client with three tabs in a fixed order: the
 * friendships page, the friends page, then a read-only admin view of the client's availability
 * manager. All tabs are built in the constructor, with no content store mode.
 */
namespace Ozeki
{
    internal class Page_ChatClientFriendsTabs : OzGPC_TabControl
    {
        public Page_ChatClientFriendsTabs()
            : base(TabPosition.Top, OzGPC_TabControl.TabControlStyle.Default, OzContentStoreMode.None)
        {
            CSS.Box.Width = "100%";
            CSSUpdate();
            addTabPage_FriendshipsAtClient();
            addTabPage_FriendsAtClient();
            addTabPage_Availabilities();
        }

        private void addTabPage_FriendshipsAtClient()
        {
            var friendships = new Page_ChatServer_FriendshipsAtClient();
            var tab = new OzGPC_TabItem("Friendhips", friendships);
            AddTab(tab);
        }

        private void addTabPage_FriendsAtClient()
        {
            var friends = new Page_ChatServer_FriendsAtClient();
            var tab = new OzGPC_TabItem("Friends", friends);
            AddTab(tab);
        }

        private void addTabPage_Availabilities()
        {
            var availabilities = OzAvailabilityManagerOfClient.Instance.Admin(OzAdminType.ReadOnly);
            var tab = new OzGPC_TabItem("Availabilities", availabilities);
            AddTab(tab);
        }
    }
}
