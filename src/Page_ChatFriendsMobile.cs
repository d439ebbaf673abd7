/*
 * Mobile version of the desktop friends page that fills the full width and opens a home view for
 * whichever friend is clicked.
 */
namespace Ozeki
{
    public class Page_ChatFriendsMobile : OzGPC_ChatFriendsDesktop
    {
        public Page_ChatFriendsMobile()
        {
            CSS.Box.Width = "100%";
            CSSUpdate();
        }

        protected override void FriendList_OnFriendLinkClicked(object sender, OzEventArgs<OzAjaxUpdateArgs, OzFriend> e)
        {
            // The clicked friend's ID is passed as the Friend query value, with Home as the
            // action.
            e.Item1.Response.NavigateTo("?a=Home&Friend=" + e.Item2.ID);
        }
    }
}
