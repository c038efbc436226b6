/*
 * Describes one upload destination found on a page and builds the upload handler URL for it.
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
                var url = string.Format(
                    "/_layouts/SOLMERA.DNDUpload/UploadHandler.ashx?siteId={0}&webId={1}&listId={2}",
                    SiteId, WebID, ListID
                    );

                if (!string.IsNullOrEmpty(FolderUrl))
                {
                    // The folder parameter is added only when it is set; otherwise the handler
                    // uses the list's root folder. fileName and overwrite, which the handler also
                    // reads, are not included.
                    url += "&folderUrl=" + System.Web.HttpUtility.UrlEncodeUnicode(FolderUrl);
                }

                return url;
            }
        }

        public string Title { get; set; }
    }
}
