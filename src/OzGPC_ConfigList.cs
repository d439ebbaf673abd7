/*
 * A config menu list: a "Config" title followed by two rows, each an icon and a label that sends
 * the browser to a named page when clicked or touched. The list's stylesheet is added to the page
 * head.
 */
using System.Collections.Generic;

namespace Ozeki
{
    public class OzGPC_ConfigList : OzGPC_List
    {
        protected override List<OzHtmlHead> HeadElements()
        {
            var list = base.HeadElements();
            list.Add(new OzHtmlHead_CSS("ConfigList.css"));
            return list;
        }

        public OzGPC_ConfigList()
        {
            OzGPC_SectionTitle title = new OzGPC_SectionTitle("Config");
            title.CSS.Box.Width = "100%";
            title.CSSUpdate();
            var firstRow = CreateMenuItem("OzGPC_SmartWelcome_Cog.svg", "General settings", "System settings");
            var secondRow = CreateMenuItem("sysevents_top_menu.svg", "Events", OzFeatureApps.Instance.PageName_SystemEvents);
            Add(title);
            Add(firstRow);
            Add(secondRow);
        }

        private OzGPC_List CreateMenuItem(string imageName, string labelText, string pageName)
        {
            var holder = new OzGPC_List {Orientation = OzListItemType.Row};
            holder.Class += " configElementContainer";
            var image = new OzGPC_Image(imageName);
            image.Class += " configElementIcon";
            var text = new OzGPC_Label(labelText);
            holder.Add(image);
            holder.Add(text);
            // The script is set up for click or touchstart before the custom function is assigned.
            holder.JS.Script.InitScript(OzScriptType.onclick_or_ontouchstart);
            // The page name is appended as given, so "System settings" gives
            // "window.location='/?a=System settings'".
            holder.JS.Script.OnClick.Function.Custom = "window.location='/?a=" + pageName + "'";
            holder.JS.Script.OnClick.Function.SendDefault = false;
            return holder;
        }
    }
}
