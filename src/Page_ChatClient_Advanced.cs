/*
 * The chat client's Advanced page, a navigation panel with icons stored per session that lists a
 * Friendships node, a line separator and an Events node. Each node's content is created inside its
 * own try block. A node that fails is logged as an error and skipped, and the remaining nodes are
 * still added.
 */
using System;
using System.Linq;

namespace Ozeki
{
    [OzA_Icon("smart_icon.svg")]
    [OzA_NiceTypeName("Ozeki Chat")]
    [OzA_Description("Manage your chat system")]
    public class Page_ChatClient_Advanced : OzGPC_NavigationPanelWithIcons
    {
        public Page_ChatClient_Advanced() : base(OzContentStoreMode.Session)
        {
        }

        /// <summary>
        /// Order matters: the separator attaches to whichever node is last when it runs, which is
        /// the Friendships node if that one was added.
        /// </summary>
        protected override void AddPanelNodes()
        {
            Add_Friendships_Node();
            Add_Separator();
            Add_Events_Node();
        }

        private void Add_Separator()
        {
            // LastOrDefault yields null when Nodes is empty, and that value is passed on as is.
            var lastNode = Nodes.LastOrDefault();
            AddSeparatorToNode(lastNode, false, NavPanelSeparatorType.Line);
        }

        private void Add_Friendships_Node()
        {
            try
            {
                var title = "Friendships";
                var description = "You may setup, delete or block friendships in your chat network";
                var content = new Page_ChatClientFriendsTabs();
                AddNode(CreatePanelNode(title, description, "OzP2PUserFriendship.svg", content));
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the panel is built without this node.
                OzLogger.Log(FenreRaChat.Instance.LogSource, LogLevel.Error, "Cannot create network links tab. " + ex.Message);
            }
        }

        private void Add_ConversationsNode()
        {
            try
            {
                var title = "Conversations";
                var description = "View the local conversations";
                var content = OzConversationManagerLocal.Instance.Admin();
                AddNode(CreatePanelNode(title, description, "OzP2PUserFriendship.svg", content));
            }
            catch (Exception ex)
            {
                OzLogger.Log(FenreRaChat.Instance.LogSource, LogLevel.Error, "Cannot create network links tab. " + ex.Message);
            }
        }

        private void Add_Events_Node()
        {
            try
            {
                var title = "Events";
                var description = "View the events in your chat network";
                var content = new Page_Chat_EventsTab();
                AddNode(CreatePanelNode(title, description, "OzP2PUserFriendship.svg", content));
            }
            catch (Exception ex)
            {
                // As with Friendships, a failure leaves the panel without the Events node.
                OzLogger.Log(FenreRaChat.Instance.LogSource, LogLevel.Error, "Cannot create events tab. " + ex.Message);
            }
        }
    }
}
