/*
 * Turns a list view web part into an upload target: IsWebPartSupported checks the type, then
 * GetTargetData keeps only parts that are shown normally, point at a document library and let the
 * current user upload, and fills an UploadTargetData from the part and the current SharePoint
 * context.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using SOLMERA.DragNDropUpload.Utils;

namespace SOLMERA.DragNDropUpload.Extensibility
{
    internal class ListViewWebPartsAdapter : IWebPartAdapter
    {
        public bool IsWebPartSupported(System.Web.UI.WebControls.WebParts.WebPart webPart)
        {
            return webPart is ListViewWebPart;
        }

        public UploadTargetData GetTargetData(System.Web.UI.WebControls.WebParts.WebPart webPart, IEnumerable<IWebPartAdapter> otherAdapters)
        {
            // The as-cast gives null for any other type, so IsWebPartSupported must have returned
            // true first or the ChromeState read throws.
            var typedWebpart = webPart as ListViewWebPart;
            UploadTargetData data = null;

            // Filter out minimised webparts
            if (typedWebpart.ChromeState == PartChromeState.Normal)
            {
                // Figure out the web context
                using (WebGuard web = (typedWebpart.WebId == Guid.Empty) ? WebGuard.GetCurrent() : WebGuard.OpenWebOfCurrentSite(typedWebpart.WebId))
                    // Filter out non-allowed uypes of list
                    if (web.IsDocumentLibrary(typedWebpart.ListName) && web.CurrentUserCanUploadFilesInto(typedWebpart.ListName))
                        data = GetTargetData(typedWebpart, otherAdapters);
            }

            // Null if the part is minimised, the list is not a document library, or the user
            // cannot upload there.
            return data;
        }

        private static UploadTargetData GetTargetData(ListViewWebPart webPart, IEnumerable<IWebPartAdapter> otherAdapters)
        {
            return new UploadTargetData()
                   {
                       Title = webPart.Title,
                       WPCellID = "MSOZoneCell_WebPart" + webPart.Qualifier,
                       SiteId = SPContext.Current.Site.ID,
                       WebID = (webPart.WebId == Guid.Empty) ? SPContext.Current.Web.ID : webPart.WebId,
                       ListID = new Guid(webPart.ListName),
                       FolderUrl = GetFolderUrl(webPart)
                   };
        }

        private static string GetFolderUrl(ListViewWebPart webPart)
        {
            ObjectReader<ListViewWebPart> reader = ObjectReaderFactory.GetObjectReader(webPart);
            return reader.GetStringField("rootFolder");
        }
    }
}
