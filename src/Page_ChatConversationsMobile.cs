using Ozeki.Common;

namespace Ozeki
{
    /// <summary>
    /// A mobile conversation list that sends the user to Home when a conversation is picked.
    /// </summary>
    public class Page_ChatConversationsMobile : OzGPC_ChatConversationsDesktop
    {
        public Page_ChatConversationsMobile()
        {
            CSS.Box.Width = "100%";
            CSSUpdate();
        }

        /// <summary>
        /// Mobile view needs to navigate to Home, so when an item has been selected, switch to chat client or desktop view
        /// </summary>
        protected override void ConversationList_OnConversationSelected(object sender, OzEventArgs<OzAjaxUpdateArgs, OzConversation> e)
        {
            OzHttpResp resp = e.Item1.Response;
            OzConversation selected = e.Item2;
            // The selected conversation's ID goes into the query string, for example
            // "?a=Home&convid=42".
            resp.NavigateTo("?a=Home&convid=" + selected.ID);
        }
    }
}
