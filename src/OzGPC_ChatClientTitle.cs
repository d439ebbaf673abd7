/*
 * A blue title for the Chat app whose header holds a row-oriented title bar for
 * FenreRaChat.Instance and a toolbar show/hide control whose toggle button is hidden. The
 * constructor clears the CSS classes of the title and its container and marks the container's
 * styles as important.
 */
using Ozeki.Common;

namespace Ozeki
{
    public class OzGPC_ChatClientTitle : OzGPC_BlueTitle
    {
        public OzGPC_ChatClientTitle() : base(FenreRaChat.Instance)
        {
            Class = null;
            Container.Class = null;
            Container.CSS.IsImportant = true;
            Container.CSSUpdate();
        }

        protected override OzGPC_List CreateHeader()
        {
            OzGPC_List container = new OzGPC_List { ItemDistance = "0", Class = "bluetitle" };
			container.Add(new OzGPC_TitleBar(FenreRaChat.Instance, OzListItemType.Row, "0"));
            //CEF specific part
            var toggleToolbar = new OzGPC_ToolbarShowHide();
            toggleToolbar.ToggleButton.CSS.Box.Display = BoxDisplay.None;
            toggleToolbar.ToggleButton.CSSUpdate();
            container.Add(toggleToolbar);
            return container;
        }
    }
}
