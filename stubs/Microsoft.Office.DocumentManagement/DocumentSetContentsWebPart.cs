// Stand-in for SharePoint Server's document set contents web part (Microsoft.Office.DocumentManagement):
// it shows a document set's folder through an XSLT list view part that it creates among its child controls.
using System;
using System.Web.UI;
using Microsoft.SharePoint.WebPartPages;

namespace Microsoft.Office.Server.WebControls
{
    public class DocumentSetContentsWebPart : WebPart
    {
        /// <summary>
        /// The document set's web (empty for the page's own), its list's id and its server-relative folder.
        /// </summary>
        public Guid WebId { get; set; }
        public string ListName { get; set; }
        public string DocumentSetUrl { get; set; }

        /// <summary>
        /// The child controls, made on first use. Mono's Part keeps them apart from the ones that the page
        /// parses and renders, and does not make them itself.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }

        protected override void CreateChildControls()
        {
            base.Controls.Add(new XsltListViewWebPart { Title = Title, WebId = WebId, ListName = ListName, RootFolder = DocumentSetUrl });
        }
    }
}
