/*
 * Turns an XSLT list view web part into an upload target by the same path as the ListViewWebPart
 * adapter: a type check, then filters for normal chrome, document library and upload rights before
 * building UploadTargetData.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebPartPages;
using SOLMERA.DragNDropUpload.Extensibility;
using Microsoft.SharePoint;
using SOLMERA.DragNDropUpload.Utils;

namespace SOLMERA.DragNDropUpload.Utils
{
    public class XsltListViewWebPartAdapter : IWebPartAdapter
    {
        public bool IsWebPartSupported(System.Web.UI.WebControls.WebParts.WebPart webPart)
        {
            return webPart is XsltListViewWebPart;
        }

        public UploadTargetData GetTargetData(System.Web.UI.WebControls.WebParts.WebPart webPart, IEnumerable<IWebPartAdapter> otherAdapters)
        {
            UploadTargetData data = null;
            // Null for any other web part type, so callers must check IsWebPartSupported first or
            // the ChromeState read throws.
            XsltListViewWebPart typedWebpart = webPart as XsltListViewWebPart;

            // Filter out minimised webparts
            if (typedWebpart.ChromeState == PartChromeState.Normal)
            {
                // Figure out the web context
                using (WebGuard web = (typedWebpart.WebId == Guid.Empty) ? WebGuard.GetCurrent() : WebGuard.OpenWebOfCurrentSite(typedWebpart.WebId))
                    // Filter out non-allowed uypes of list
                    if (web.IsDocumentLibrary(typedWebpart.ListName) && web.CurrentUserCanUploadFilesInto(typedWebpart.ListName))
                        data = GetTargetData(typedWebpart);
            }

            // Stays null when any filter fails, so callers must handle a null target.
            return data;
        }

        private static UploadTargetData GetTargetData(XsltListViewWebPart webPart)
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

        private static string GetFolderUrl(XsltListViewWebPart webPart)
        {
            ObjectReader<XsltListViewWebPart> reader = ObjectReaderFactory.GetObjectReader(webPart);
            // This type's field is read as "_rootFolder", unlike "rootFolder" in the
            // ListViewWebPart adapter.
            return reader.GetStringField("_rootFolder");
        }
    }
}
