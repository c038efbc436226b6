using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;


namespace SOLMERA.DragNDropUpload.Utils
{
    public static class WebPartsAnalizer
    {
        public static List<UploadTargetData> GetUploadTargets(Page page)
        {
            var user = SPContext.Current.Web.CurrentUser;

            var manager = System.Web.UI.WebControls.WebParts.WebPartManager.GetCurrentWebPartManager(page);

            if (manager == null)
            {
                return new List<UploadTargetData>();
            }

            var targets = new List<UploadTargetData>();
            foreach (var item in manager.WebParts)
            {
                if (item is ListViewWebPart)
                {
                    var lvwp = item as ListViewWebPart;
                    if (lvwp.ChromeState == PartChromeState.Normal)
                    {
                        WebGuard web = lvwp.WebId == Guid.Empty
                                           ? WebGuard.GetCurrent()
                                           : WebGuard.OpenWebOfCurrentSite(lvwp.WebId);

                        using (web)
                        {
                            if (web.IsDocumentLibrary(lvwp.ListName) && web.CurrentUserCanUploadFilesInto(lvwp.ListName))
                            {
                                targets.Add(GetTargetData(lvwp));
                            }
                        }
                    }
                }
                else if (item is XsltListViewWebPart)
                {
                    var xslt = item as XsltListViewWebPart;
                    if (xslt.ChromeState == PartChromeState.Normal)
                    {
                        WebGuard web = xslt.WebId == Guid.Empty
                                           ? WebGuard.GetCurrent()
                                           : WebGuard.OpenWebOfCurrentSite(xslt.WebId);

                        using (web)
                        {
                            if (web.IsDocumentLibrary(xslt.ListName) && web.CurrentUserCanUploadFilesInto(xslt.ListName))
                            {
                                targets.Add(GetTargetData(xslt));
                            }
                        }
                    }
                }
            }

            return targets;
        }

        private static UploadTargetData GetTargetData(ListViewWebPart webPart)
        {
            return new UploadTargetData
            {
                Title = webPart.Title,
                WPCellID = "MSOZoneCell_WebPart" + webPart.Qualifier,
                SiteId = SPContext.Current.Site.ID,
                WebID = webPart.WebId == Guid.Empty ? SPContext.Current.Web.ID : webPart.WebId,
                ListID = new Guid(webPart.ListName),
                FolderUrl = GetFolderUrl(webPart)
            };
        }

        private static UploadTargetData GetTargetData(XsltListViewWebPart webPart)
        {
            return new UploadTargetData
            {
                Title = webPart.Title,
                WPCellID = "MSOZoneCell_WebPart" + webPart.Qualifier,
                SiteId = SPContext.Current.Site.ID,
                WebID = webPart.WebId == Guid.Empty ? SPContext.Current.Web.ID : webPart.WebId,
                ListID = new Guid(webPart.ListName),
                FolderUrl = GetFolderUrl(webPart)
            };
        }

        private static string GetFolderUrl(XsltListViewWebPart webPart)
        {
            var reader = webPart.GetObjectReader();
            return reader.GetStringField("_rootFolder");
        }

        private static string GetFolderUrl(ListViewWebPart webPart)
        {
            var reader = webPart.GetObjectReader();
            return reader.GetStringField("rootFolder");
        }
    }
}
