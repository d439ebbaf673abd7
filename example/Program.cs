using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Ozeki
{
    /// <summary>
    /// The start: does the host's part. It loads the chat app, creates its pages, starts it, adds
    /// the users named on the command line ("name:password[:Full name]") and serves the pages on
    /// localhost, to sessions signed in with HTTP Basic credentials of one of those users.
    /// </summary>
    public static class Program
    {
        private const string _sessionCookie = "OzSession";
        private static readonly Dictionary<string, OzHttpSession> _sessions = new Dictionary<string, OzHttpSession>();

        /// <summary>
        /// The answer to one request, with the session it belongs to.
        /// </summary>
        public record Answer(int Status, string Body, string Location = null, string Session = null);

        public static void Main(string[] args)
        {
            var port = args.Length > 0 && int.TryParse(args[0], out var number) ? number : 8080;
            Start(port, args.Where(a => a.Contains(':')));
            using var listener = new HttpListener();
            listener.Prefixes.Add(OzFeatureWebserver.GuiURL);
            listener.Start();
            Console.WriteLine("Serving on " + OzFeatureWebserver.GuiURL);
            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                var answer = Handle(request.Url.PathAndQuery, request.Cookies[_sessionCookie]?.Value, request.Headers["Authorization"],
                    request.UserAgent, null != request.Headers["X-Requested-With"], context);
                var response = context.Response;
                response.StatusCode = answer.Status;
                if (401 == answer.Status)
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"Chat\"");
                if (null != answer.Location)
                    response.RedirectLocation = answer.Location;
                if (null != answer.Session)
                    response.SetCookie(new Cookie(_sessionCookie, answer.Session));
                response.ContentType = "text/html; charset=utf-8";
                response.OutputStream.Write(Encoding.UTF8.GetBytes(answer.Body));
                response.Close();
            }
        }

        /// <summary>
        /// Loads the app, creates its pages, starts it and adds the users, printing each one's groups.
        /// </summary>
        public static void Start(int port, IEnumerable<string> users)
        {
            OzFeatureWebserver.GuiURL = "http://localhost:" + port + "/";
            var app = FenreRaChat.Instance;
            app.InitLoadedOrCreated(OzCreateAction.Created);
            app.CreatePages();
            app.Start();
            app.CaptureHomeForEmbeddedBrowsers();
            foreach (var user in users.Select(AddUser))
            {
                var groups = OzUserGroupManager.Instance.Groups.Where(g => OzUserGroupManager.Instance.IsGroupMember(g.Name, user.ID));
                Console.WriteLine(user.Name + ": " + string.Join(", ", groups.Select(g => g.Name)));
            }
        }

        /// <summary>
        /// Adds a user to the connection manager, from "name:password[:Full name]".
        /// </summary>
        public static OzUser AddUser(string spec)
        {
            var parts = spec.Split(':', 3);
            var user = new OzUser { Name = parts[0], Password = parts[1], FullName = parts.ElementAtOrDefault(2) ?? "", Domain = "localhost" };
            OzConnectionManager.Instance.Add(user);
            return user;
        }

        /// <summary>
        /// Answers one request. A request without partial set is a page load: the page's
        /// redirection is applied, the page's main component gets the request, and the page is
        /// rendered unless the request navigated the browser elsewhere.
        /// </summary>
        public static Answer Handle(string pathAndQuery, string sessionID, string authorization, string userAgent,
            bool partial = false, HttpListenerContext context = null)
        {
            var userID = signIn(authorization);
            if (null == userID)
                return new Answer(401, "Sign in with the name and password of a chat user.");
            if (null == sessionID || !_sessions.TryGetValue(sessionID, out var session))
            {
                session = new OzHttpSession(userAgent);
                _sessions[session.ID] = session;
                OzAvailabilityManagerOfClient.Instance.Add(new OzAvailability { ConnectionID = userID, Status = userAgent });
            }
            session.UserID = userID;
            var request = new OzHttpRequestParams
            {
                Session = session,
                Context = context,
                DownloadMode = partial ? OzHttpDownloadMode.Ajax : OzHttpDownloadMode.File,
                Query = HttpUtility.ParseQueryString(pathAndQuery.Split('?', 2).ElementAtOrDefault(1) ?? "")
            };
            var page = OzSiteMap.Instance.FindPage(OzWebserverGui.Instance.Gui.Resolve(request.Query["a"] ?? "Home", request));
            if (null == page)
                return new Answer(404, "No such page.", null, session.ID);
            if (!allows(page, userID))
                return new Answer(403, "Your groups may not open this page.", null, session.ID);
            page.GetComponent("Main").IndexB(request);
            if (null != request.Response.NavigateURL)
                return new Answer(302, "", request.Response.NavigateURL, session.ID);
            var head = new List<OzHtmlHead>();
            var body = new StringBuilder();
            foreach (var part in new[] { "Title", "Toolbar", "Menu", "Main", "Statusbar" })
                page.GetComponent(part)?.Render(body, head, session);
            return new Answer(200, "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(page.DisplayTitle) +
                "</title>" + string.Concat(head.Select(h => h.Html).Distinct()) + "</head><body>" + body + "</body></html>", null, session.ID);
        }

        private static string signIn(string authorization)
        {
            if (null == authorization || !authorization.StartsWith("Basic "))
                return null;
            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':', 2);
            return new OzAuthenticationProviderP2PSimple().Authenticate(credentials[0], credentials.ElementAtOrDefault(1))?.UserID;
        }

        /// <summary>
        /// A page is open to the members of the groups that the nearest node above it (itself
        /// included) allows; with no such node, to everyone.
        /// </summary>
        private static bool allows(OzSiteMap page, string userID)
        {
            var node = page;
            while (null != node && 0 == node.AllowedUserGroups.Count)
                node = node.Parent;
            return null == node || node.AllowedUserGroups.Any(g => OzUserGroupManager.Instance.IsGroupMember(g.Name, userID));
        }
    }
}
