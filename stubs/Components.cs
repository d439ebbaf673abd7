// Stand-in for the host platform (not its real code): plain GUI components that render to HTML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Ozeki.Common
{
    public enum BoxDisplay { None }
}

namespace Ozeki
{
    public enum OzListItemType { Column, Row }
    public enum OzTargetPage { None, Blank }
    public enum OzScriptType { onclick_or_ontouchstart }
    public enum OzContentStoreMode { None, Session }
    public enum TabPosition { Top }
    public enum NavPanelSeparatorType { Line }

    /// <summary>
    /// The base of every component. It renders as one element with its ID, classes, style and
    /// click script, then its own text, then its child components.
    /// </summary>
    public class OzGPC
    {
        private static int _lastID;
        private string _style;

        public OzGPC()
        {
            ID = "gpc" + ++_lastID;
            Class = GetType().Name;
        }

        public string ID { get; }
        public string Class { get; set; }
        public string Text { get; set; }
        public OzCSS CSS { get; } = new OzCSS();
        public OzJS JS { get; } = new OzJS();
        internal string Tag { get; set; } = "div";
        internal List<OzGPC> Items { get; } = new List<OzGPC>();

        public void AddClass(string className)
        {
            Class = string.IsNullOrEmpty(Class) ? className : Class + " " + className;
        }

        /// <summary>
        /// Makes the current CSS the element's style. CSS set without it does not show.
        /// </summary>
        public void CSSUpdate()
        {
            _style = CSS.ToString();
        }

        protected internal virtual List<OzHtmlHead> HeadElements()
        {
            return new List<OzHtmlHead>();
        }

        /// <summary>
        /// Hands the request on to the child components. A child may replace its siblings
        /// meanwhile, so a copy of the list is walked.
        /// </summary>
        public virtual void IndexB(OzHttpRequestParams r)
        {
            foreach (var item in Items.ToList())
                item.IndexB(r);
        }

        /// <summary>
        /// Every answer renders the components anew, so nothing has to be sent ahead.
        /// </summary>
        public void Refresh()
        {
        }

        public virtual void Dispose()
        {
        }

        internal virtual IEnumerable<(string Name, string Value)> Attributes()
        {
            return new[] { ("id", ID), ("class", Class), ("style", _style), ("onclick", JS.Script.OnClick.Function.Custom) };
        }

        /// <summary>
        /// Renders the element and its children into html, and their head elements into head.
        /// </summary>
        public virtual void Render(StringBuilder html, List<OzHtmlHead> head, OzHttpSession session)
        {
            head.AddRange(HeadElements());
            html.Append('<').Append(Tag);
            foreach (var attribute in Attributes().Where(a => !string.IsNullOrEmpty(a.Value)))
                html.Append(' ').Append(attribute.Name).Append("=\"").Append(WebUtility.HtmlEncode(attribute.Value)).Append('"');
            html.Append('>').Append(WebUtility.HtmlEncode(Text));
            foreach (var item in Items)
                item.Render(html, head, session);
            html.Append("</").Append(Tag).Append('>');
        }
    }

    public class OzCSS
    {
        public OzCSSBox Box { get; } = new OzCSSBox();
        public OzCSSText Text { get; } = new OzCSSText();
        public bool IsImportant { get; set; }

        public override string ToString()
        {
            var rules = new[]
            {
                ("margin", Box.Margin), ("margin-top", Box.MarginTop), ("margin-bottom", Box.MarginBottom),
                ("margin-left", Box.MarginLeft), ("margin-right", Box.MarginRight), ("width", Box.Width),
                ("height", Box.Height), ("min-width", Box.MinWidth), ("display", Box.Display?.ToString().ToLowerInvariant()),
                ("font-size", Text.FontSize), ("line-height", Text.LineHeight)
            };
            var important = IsImportant ? " !important;" : ";";
            return string.Concat(rules.Where(r => null != r.Item2).Select(r => r.Item1 + ":" + r.Item2 + important));
        }
    }

    public class OzCSSBox
    {
        public string Margin { get; set; }
        public string MarginTop { get; set; }
        public string MarginBottom { get; set; }
        public string MarginLeft { get; set; }
        public string MarginRight { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string MinWidth { get; set; }
        public Common.BoxDisplay? Display { get; set; }
    }

    public class OzCSSText { public string FontSize { get; set; } public string LineHeight { get; set; } }
    public class OzJS { public OzJSScript Script { get; } = new OzJSScript(); }
    public class OzJSEvent { public OzJSFunction Function { get; } = new OzJSFunction(); }
    public class OzJSFunction { public string Custom { get; set; } public bool SendDefault { get; set; } = true; }

    public class OzJSScript
    {
        public OzJSEvent OnClick { get; } = new OzJSEvent();

        /// <summary>
        /// The click script renders as onclick whatever the event type, so there is nothing to set up.
        /// </summary>
        public void InitScript(OzScriptType type)
        {
        }
    }

    public class OzHtmlHead { public string Html { get; protected set; } }
    public class OzHtmlHead_CSS : OzHtmlHead { public OzHtmlHead_CSS(string file) { Html = "<link rel=\"stylesheet\" href=\"" + file + "\">"; } }
    public class OzGPC_Label : OzGPC { public OzGPC_Label(string text) { Tag = "span"; Text = text; } }
    public class OzGPC_Button : OzGPC { public OzGPC_Button(string text) { Tag = "button"; Text = text; } }
    public class OzGPC_SectionTitle : OzGPC { public OzGPC_SectionTitle(string text) { Tag = "h2"; Text = text; } }
    public class OzGPC_StationID : OzGPC { public OzGPC_StationID(string id) { Text = id; } }
    public class OzGPC_TableData : OzGPC { public OzGPC_TableData(OzGPC content) { Tag = "td"; Items.Add(content); } }
    public class OzGPC_Null : OzGPC { public override void Render(StringBuilder html, List<OzHtmlHead> head, OzHttpSession session) { } }
    public class OzGPL_Default { }

    public class OzGPC_Image : OzGPC
    {
        private readonly string _file;
        public OzGPC_Image(string file) { Tag = "img"; _file = file; }
        internal override IEnumerable<(string Name, string Value)> Attributes() => base.Attributes().Append(("src", _file));
    }

    public class OzGPC_TextBox : OzGPC
    {
        public OzGPC_TextBox() { Tag = "input"; }
        public string Value { get; set; }
        internal string Name { get; set; }
        internal string Type { get; set; }
        internal override IEnumerable<(string Name, string Value)> Attributes() => base.Attributes().Append(("name", Name)).Append(("type", Type)).Append(("value", Value));
    }

    public class OzGPC_Hyperlink : OzGPC
    {
        private readonly string _url;

        public OzGPC_Hyperlink(string url, OzGPC content, OzTargetPage target)
        {
            Tag = "a";
            _url = url;
            Target = target;
            Items.Add(content);
        }

        public OzTargetPage Target { get; set; }
        internal override IEnumerable<(string Name, string Value)> Attributes() => base.Attributes().Append(("href", _url)).Append(("target", OzTargetPage.Blank == Target ? "_blank" : null));
    }

    public class OzGPC_List : OzGPC
    {
        public string ItemDistance { get; set; }
        public OzListItemType Orientation { get; set; }
        public void Add(OzGPC item) => Items.Add(item);
        internal override IEnumerable<(string Name, string Value)> Attributes() => base.Attributes().Append(("data-orientation", Orientation.ToString()));
    }

    public class OzGPC_TableRow : OzGPC
    {
        public OzGPC_TableRow() { Tag = "tr"; }
        public void AddTableData(OzGPC_TableData data) => Items.Add(data);

        internal static OzGPC_TableRow Of(OzGPC content)
        {
            var row = new OzGPC_TableRow();
            row.AddTableData(new OzGPC_TableData(content));
            return row;
        }
    }

    public class OzGPC_Container : OzGPC
    {
        public OzGPC Content
        {
            get => Items.FirstOrDefault();
            set
            {
                Items.Clear();
                if (null != value)
                    Items.Add(value);
            }
        }
    }

    public class OzGPC_TabControl : OzGPC
    {
        public enum TabControlStyle { Default }
        public OzGPC_TabControl() { }
        public OzGPC_TabControl(TabPosition position, TabControlStyle style, OzContentStoreMode storeMode) { }
        public void AddTab(OzGPC_TabItem tab) => Items.Add(tab);
    }

    /// <summary>
    /// A tab renders its title, then its content.
    /// </summary>
    public class OzGPC_TabItem : OzGPC
    {
        public OzGPC_TabItem(string title, OzGPC content) : this(new OzGPC_Label(title), content) { }
        public OzGPC_TabItem(OzGPC_Label title, OzGPC content) { Items.Add(title); Items.Add(content); }
        public OzGPC Content { get => Items[1]; set => Items[1] = value; }
    }

    /// <summary>
    /// A panel of nodes, each with an icon, a title, a description and content. The nodes are
    /// added by AddPanelNodes, once, before they are first used.
    /// </summary>
    public abstract class OzGPC_NavigationPanelWithIcons : OzGPC
    {
        private bool _nodesAdded;
        protected OzGPC_NavigationPanelWithIcons(OzContentStoreMode storeMode) { }
        protected abstract void AddPanelNodes();

        protected List<OzGPC> Nodes
        {
            get
            {
                if (!_nodesAdded)
                {
                    _nodesAdded = true;
                    AddPanelNodes();
                }
                return Items;
            }
        }

        protected OzGPC CreatePanelNode(string title, string description, string icon, OzGPC content)
        {
            var node = new OzGPC();
            node.Items.AddRange(new[] { new OzGPC_Image(icon), new OzGPC_SectionTitle(title), new OzGPC_Label(description), content });
            return node;
        }

        protected void AddNode(OzGPC node) => Nodes.Add(node);

        /// <summary>
        /// The separator renders after the node's content; a missing node gets none.
        /// </summary>
        protected void AddSeparatorToNode(OzGPC node, bool option, NavPanelSeparatorType type) => node?.Items.Add(new OzGPC { Tag = "hr" });

        public override void IndexB(OzHttpRequestParams r)
        {
            _ = Nodes;
            base.IndexB(r);
        }

        public override void Render(StringBuilder html, List<OzHtmlHead> head, OzHttpSession session)
        {
            _ = Nodes;
            base.Render(html, head, session);
        }
    }

    /// <summary>
    /// Holds one component for each browser session. Requests and rendering go to that
    /// session's component.
    /// </summary>
    public abstract class OzGPC_SessionContainer : OzGPC
    {
        public object[] InitParam { get; set; }
        public OzSessionType OperationMode { get; set; }
        internal abstract OzGPC For(OzHttpSession session);
        public override void IndexB(OzHttpRequestParams r) => For(r.Session).IndexB(r);
        public override void Render(StringBuilder html, List<OzHtmlHead> head, OzHttpSession session) => For(session).Render(html, head, session);
    }

    /// <summary>
    /// The session's T is created on first use, with InitParam as its constructor's arguments.
    /// </summary>
    public class OzGPC_SessionContainer<T> : OzGPC_SessionContainer where T : OzGPC
    {
        private readonly Dictionary<OzHttpSession, T> _components = new Dictionary<OzHttpSession, T>();

        internal override OzGPC For(OzHttpSession session)
        {
            if (!_components.TryGetValue(session, out var component))
                _components[session] = component = (T)Activator.CreateInstance(typeof(T), InitParam);
            return component;
        }
    }

    /// <summary>
    /// A table with a row for each item of the manager that passes the filter, read when rendered.
    /// </summary>
    public class OzGPC_ItemManagerView<T> : OzGPC where T : OzItem
    {
        private readonly OzItemManager<T> _manager;
        private readonly Func<T, bool> _filter;

        public OzGPC_ItemManagerView(OzItemManager<T> manager, Func<T, bool> filter)
        {
            Tag = "table";
            _manager = manager;
            _filter = filter;
        }

        public OzGrid Grid { get; } = new OzGrid();
        public bool IsResponsive { get; set; }

        public override void Render(StringBuilder html, List<OzHtmlHead> head, OzHttpSession session)
        {
            Items.Clear();
            Items.AddRange(_manager.Items.Where(_filter).Select(item => OzGPC_TableRow.Of(new OzGPC_Label(item.ToString()))));
            base.Render(html, head, session);
        }
    }

    public class OzGrid { public OzGridDisplay Display { get; } = new OzGridDisplay(); public OzFilterManager FilterManager { get; } = new OzFilterManager(); }
    public class OzGridDisplay { public OzVisibility CheckboxColumnVisible { get; set; } }
    public class OzFilterManager { public OzVisibility CheckBoxesVisible { get; set; } public void Clear() { } }

    /// <summary>
    /// Shows the header that CreateHeader returns (by default the app's title bar) inside Container.
    /// </summary>
    public class OzGPC_BlueTitle : OzGPC
    {
        private readonly FenreRa _app;

        public OzGPC_BlueTitle(FenreRa app)
        {
            _app = app;
            Container = new OzGPC_Container { Content = CreateHeader() };
            Items.Add(Container);
        }

        public OzGPC_Container Container { get; }
        protected virtual OzGPC_List CreateHeader() => new OzGPC_TitleBar(_app, OzListItemType.Row, "0");
    }

    /// <summary>
    /// The app's name and slogan.
    /// </summary>
    public class OzGPC_TitleBar : OzGPC_List
    {
        public OzGPC_TitleBar(FenreRa app, OzListItemType orientation, string distance)
        {
            Orientation = orientation;
            ItemDistance = distance;
            Add(new OzGPC_Label(app.AppName));
            Add(new OzGPC_Label(app.Slogen));
        }
    }

    public class OzGPC_TitleBarWithX : OzGPC_TitleBar { public OzGPC_TitleBarWithX(FenreRa app) : base(app, OzListItemType.Row, "0") { Add(new OzGPC_Button("X")); } }
    public class OzGPC_Toolbar_Chat : OzGPC { public OzGPC_Toolbar_Chat(FenreRa app) { Text = app.AppName + " toolbar"; } }
    public class OzGPC_ToolbarFor10 : OzGPC { public OzGPC_ToolbarFor10() { Text = "Toolbar"; } }

    public class OzGPC_ToolbarShowHide : OzGPC
    {
        public OzGPC_ToolbarShowHide() { Items.Add(ToggleButton); }
        public OzGPC ToggleButton { get; } = new OzGPC_Button("Toolbar");
    }

    /// <summary>
    /// Links to the pages under the app's node that are visible in menus, read when rendered.
    /// Nothing under a hidden node below the app's node is listed.
    /// </summary>
    public class OzGPC_AppMenu : OzGPC
    {
        private readonly OzSiteMap _appNode;
        public OzGPC_AppMenu(OzSiteMap appNode) { _appNode = appNode; }

        public override void Render(StringBuilder html, List<OzHtmlHead> head, OzHttpSession session)
        {
            Items.Clear();
            foreach (var page in pages(_appNode).DistinctBy(p => p.FullName))
                Items.Add(new OzGPC_Hyperlink("?a=" + Uri.EscapeDataString(page.FullName), new OzGPC_Label(page.DisplayTitle), OzTargetPage.None));
            base.Render(html, head, session);
        }

        private static IEnumerable<OzSiteMap> pages(OzSiteMap node)
        {
            return node.Children.Where(c => OzVisibility.Hidden != c.Visibility)
                .SelectMany(c => (c.IsPage ? new[] { c } : Array.Empty<OzSiteMap>()).Concat(pages(c)));
        }
    }

    /// <summary>
    /// A table of the app's labeling, a row each: 0 icon, 1 brand and product name, 2 version,
    /// 3 description, 4 this machine's name, 5 website and email.
    /// </summary>
    public class Page_App_About : OzGPC
    {
        public Page_App_About(FenreRaLabeling labeling)
        {
            Tag = "table";
            Items.AddRange(new OzGPC[]
            {
                new OzGPC_Image(labeling.Icon), new OzGPC_Label(labeling.BrandName + " " + labeling.ProductName),
                new OzGPC_Label("Version " + labeling.Version), new OzGPC_Label(labeling.ProductDescription),
                new OzGPC_Label(Environment.MachineName), new OzGPC_Label(labeling.Website + " " + labeling.Email)
            }.Select(OzGPC_TableRow.Of));
        }

        public void InsertRow(int index, OzGPC_TableRow row) => Items.Insert(index, row);
        public void RemoveRowAt(int index) => Items.RemoveAt(index);
    }

    public abstract class OzA_Text : Attribute { protected OzA_Text(string value) { Value = value; } public string Value { get; } }
    public class OzA_Icon : OzA_Text { public OzA_Icon(string value) : base(value) { } }
    public class OzA_NiceTypeName : OzA_Text { public OzA_NiceTypeName(string value) : base(value) { } }
    public class OzA_Description : OzA_Text { public OzA_Description(string value) : base(value) { } }
}
