/*
 * Builds the chat client's About content on top of Page_App_About. The constructor removes one row
 * of the base table and inserts three rows in its place, each a single component wrapped by insert
 * into a one-cell table row. The new rows hold a station ID label, a station ID field, and a
 * centred list with a hyperlinked desktop button and an "Under the hood" link.
 * insertDebugInformation can add one more row of URL labels and a navigation text box, at most
 * once per instance because of the isAdded flag.
 */
namespace Ozeki
{
    public class ChatClientApp_About : Page_App_About
    {
        /// <summary>
        /// Set by the first insertDebugInformation call, so later calls add nothing.
        /// </summary>
        private bool isAdded;

        public ChatClientApp_About(FenreRaLabeling appLabeling) : base(appLabeling)
        {
            // Row 4 is removed before inserting, so the three new rows take indexes 4, 5 and 6 in
            // that order, and the rows that followed the removed one move down by two overall.
            RemoveRowAt(4);
            int idx = 4;

            insert(idx++, createDeviceNumberLabel());
            insert(idx++, createStationIDLabel());
            insert(idx++, createDesktopButtonList());
        }

        /// <summary>
        /// Wraps a component in a one-cell row and inserts it before the row currently at index.
        /// </summary>
        private void insert(int index, OzGPC gpc)
        {
            var row = new OzGPC_TableRow();
            var cell = new OzGPC_TableData(gpc);
            row.AddTableData(cell);
            InsertRow(index, row);
        }

        private OzGPC createDesktopButtonList()
        {
            var list = new OzGPC_List();
            list.AddClass("buttonDesktop");
            list.Add(createDesktopButton());
            list.Add(createDebugBrowserLink());
            return list;
        }

        private OzGPC createDeviceNumberLabel()
        {
            var id = OzFeatureMyComputer.StationID;
            OzGPC lb = new OzGPC_Label("Station ID: " + id);
            lb.AddClass("AboutProductFooter");
            lb.CSS.Box.MarginTop = "20px";
            lb.CSSUpdate();
            return lb;
        }


        private OzGPC createStationIDLabel()
        {
            var container = new OzGPC_List();
            var stationIdField = new OzGPC_StationID(OzFeatureMyComputer.StationID);
            // Auto left and right margins centre the station ID field horizontally inside its
            // list.
            stationIdField.CSS.Box.MarginLeft = "auto";
            stationIdField.CSS.Box.MarginRight = "auto";
            stationIdField.CSSUpdate();
            container.Add(stationIdField);
            container.AddClass("AboutProductFooter");
            container.CSSUpdate();
            return container;
        }

        private OzGPC createDesktopButton()
        {
            var button = new OzGPC_Button("Ozeki Desktop");
            button.AddClass("OzBlueControlButton OzControlButton");
            button.CSS.Box.MarginTop = "10px";
            button.CSS.Box.MarginBottom = "10px";
            button.CSS.Box.MarginLeft  = "auto";
            button.CSS.Box.MarginRight = "auto";
            button.CSSUpdate();
            // The constructor receives OzTargetPage.Blank, but the object initializer runs after
            // the constructor, so the link ends up with Target set to None.
            var link = new OzGPC_Hyperlink(getDesktopURL(), button, OzTargetPage.Blank)
            {
                Target = OzTargetPage.None
            };
            return link;
        }

        private string getDesktopURL()
        {
            // The URL is read from the webserver feature when the button is built in the
            // constructor, not per request.
            return OzFeatureWebserver.GetGuiURL();
        }

        private OzGPC createDebugBrowserLink()
        {
            var label = new OzGPC_Label("Under the hood");
            label.AddClass("AboutProductFooter");
            label.CSSUpdate();
            var link = new OzGPC_Hyperlink(getCefDebugUrl(), label, OzTargetPage.Blank)
            {
                Target = OzTargetPage.None
            };
            return link;
        }

        private string getCefDebugUrl()
        {
            // A fixed string, unlike getDesktopURL, which asks the webserver feature.
            return "http://localhost:8668";
        }

        private void insertDebugInformation(OzHttpRequestParams r, int rowNumber)
        {
            if (isAdded) return;
            isAdded = true;

            var container = new OzGPC_List
            {
                ItemDistance = "2px"
            };
            // The items are stacked in this order: the current request URL, the debug window link,
            // then the navigation box.
            container.Add(insertCurrentLocation(r));
            container.Add(insertDebugLocation(r));
            container.Add(insertBrowserNavigationTextbox(r));
            var row1 = new OzGPC_TableRow();
            row1.AddTableData(new OzGPC_TableData(container));
            InsertRow(rowNumber, row1);
        }

        private OzGPC insertCurrentLocation(OzHttpRequestParams r)
        {
            // Only the URL of the request that made the first call is shown, because isAdded stops
            // the row from being rebuilt.
            var currUrl = r.Context.Request.Url.ToString();
            return createInfoLabel(currUrl, 8);
        }

        private OzGPC insertDebugLocation(OzHttpRequestParams r)
        {
            var debugUrl = "Debug window: <a href='http://localhost:8667' target=_blank>http://localhost:8667</a>";
            return createInfoLabel(debugUrl, 8);
        }

        private OzGPC insertBrowserNavigationTextbox(OzHttpRequestParams r)
        {
            var uriInput = new OzGPC_TextBox();
            uriInput.Value = "http://www.ozeki.example/";
            uriInput.CSS.Box.Margin = "auto";
            uriInput.CSSUpdate();

            var goButton = new OzGPC_Button("Go");
            goButton.CSS.Box.Height = "25px";
            goButton.CSS.Text.LineHeight = "0.7em";
            goButton.CSSUpdate();
            goButton.AddClass("OzBlueControlButton OzControlButton");
            // The script embeds the text box's generated ID, so at click time it reads whatever
            // the user typed and navigates the window there; the preset value only prefills the
            // box.
            goButton.JS.Script.OnClick.Function.Custom = "window.location.href = document.getElementById('"+
                                                              uriInput.ID +
                                                              "').value;";
            // Default sending is turned off for this click.
            goButton.JS.Script.OnClick.Function.SendDefault = false;
            var list = new OzGPC_List();
            list.Add(uriInput);
            list.Add(goButton);
            // Row orientation places the box and the Go button side by side at the shared 25px
            // height.
            list.Orientation = OzListItemType.Row;
            list.CSS.Box.Height = "25px";
            list.CSSUpdate();
            return list;

        }

        private static OzGPC createInfoLabel(string data, int fontsize = 8)
        {
            OzGPC lb = new OzGPC_Label(data);
            // The size is a whole number of pixels, so the default 8 yields "8px".
            lb.CSS.Text.FontSize = fontsize + "px";
            lb.CSSUpdate();
            lb.AddClass("AboutProductFooter");
            return lb;
        }
    }
}
