/*
 * Holds the site, web, list and folder an upload goes to, and builds the relative query URL of the
 * upload handler from them.
 */
using System;

namespace SOLMERA.DragNDropUpload.Utils
{
    public class UploadTargetData
    {
        public Guid SiteId { get; set; }
        public Guid WebID { get; set; }
        public Guid ListID { get; set; }
        public string FolderUrl { get; set; }
        public string WPCellID { get; set; }

        public string Url
        {
            get
            {
                var url = String.Format(
                    "/_layouts/SOLMERA.DNDUpload/UploadHandler.ashx?siteId={0}&webId={1}&listId={2}",
                    this.SiteId, this.WebID, this.ListID);

                // The folder parameter is added only when FolderUrl is non-empty, and it is
                // URL-encoded; WPCellID and Title never enter the URL.
                if (!string.IsNullOrEmpty(this.FolderUrl))
                {
                    url += "&folderUrl=" + System.Web.HttpUtility.UrlEncodeUnicode(this.FolderUrl);
                }

                return url;
            }
        }
        public string Title { get; set; }
    }
}
