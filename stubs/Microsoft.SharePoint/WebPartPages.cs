// Stand-in for SharePoint 2010's web parts (Microsoft.SharePoint.WebPartPages) that show a list, as the
// project calls them. Each list view part keeps its root folder in a private field of its own class.
using System;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <summary>
        /// The part's id on its page, such as WPQ2.
        /// </summary>
        public string Qualifier { get; set; }

        /// <summary>
        /// Mono's WebPart can't render itself: the part renders plainly, in the cell that the uploader's
        /// targets name, with the child controls that it holds.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"MSOZoneCell_WebPart{0}\"><h3>{1}</h3>", Qualifier, HttpUtility.HtmlEncode(Title));
            foreach (Control control in Controls)
            {
                control.RenderControl(writer);
            }

            writer.Write("</div>");
        }

        /// <summary>
        /// A list view shows the folder that the page address gives in its RootFolder parameter when that
        /// folder is in the view's list, and otherwise the folder it had.
        /// </summary>
        internal string FolderFromPageAddress(Guid webId, string listName, string folder)
        {
            var requested = Page.Request.QueryString["RootFolder"];
            if (string.IsNullOrEmpty(requested))
            {
                return folder;
            }

            var context = SPContext.Current;
            var web = webId == Guid.Empty ? context.Web : context.Site.OpenWeb(webId);
            var root = web.Lists[new Guid(listName)].RootFolder.ServerRelativeUrl;

            return requested.Equals(root, StringComparison.OrdinalIgnoreCase)
                   || requested.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase)
                       ? requested
                       : folder;
        }
    }

    public class ListViewWebPart : WebPart
    {
        private string rootFolder;

        public Guid WebId { get; set; }

        /// <summary>
        /// The list's id.
        /// </summary>
        public string ListName { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            rootFolder = FolderFromPageAddress(WebId, ListName, rootFolder);
        }
    }

    public class XsltListViewWebPart : WebPart
    {
        private string _rootFolder;

        public Guid WebId { get; set; }

        /// <summary>
        /// The list's id.
        /// </summary>
        public string ListName { get; set; }

        /// <summary>
        /// The server-relative folder that the view shows, as a document set's contents part sets it.
        /// </summary>
        public string RootFolder
        {
            get { return _rootFolder; }
            set { _rootFolder = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _rootFolder = FolderFromPageAddress(WebId, ListName, _rootFolder);
        }
    }
}
