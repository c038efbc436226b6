/*
 * Finds the web parts on a page that can receive uploads and describes each one as an
 * UploadTargetData. It hooks RegisterAdapters into WebPartsAdaptersManager, which maps each web
 * part to its target data. The adapter for SharePoint Server document sets is loaded by type name,
 * and only when that assembly is present. The private GetTargetData and GetFolderUrl overloads
 * build target data from list view web parts and read their root folder from a non-public field.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using SOLMERA.DragNDropUpload.Extensibility;


namespace SOLMERA.DragNDropUpload.Utils
{
    public static class WebPartsAnalizer
    {
        private const string DocumentManagementAssembly = "Microsoft.Office.DocumentManagement";

        /// <summary>
        /// The adapter for SharePoint Server's document set parts, by name: it is registered only where
        /// SharePoint Server's document management assembly is loaded, so this assembly references neither.
        /// </summary>
        private const string DocumentSetContentsAdapter =
            "SOLMERA.DragNDropUpload.SP2010.DocumentSetsIntegration.DocumentSetContentsWebPartAdapter, SOLMERA.DragNDropUpload.SP2010.DocumentSetsIntegration";

        static WebPartsAnalizer()
        {
            // A static constructor runs before the first use of any static member, so this
            // subscription exists before GetUploadTargets is first called.
            WebPartsAdaptersManager.OnAdaptersInitCallback += RegisterAdapters;
        }

        private static void RegisterAdapters()
        {
            WebPartsAdaptersManager.InitAdapters(new ListViewWebPartsAdapter(), new XsltListViewWebPartAdapter());

            // Checked when registration runs, so the document set adapter is added only if that
            // assembly was already loaded by then.
            if (AssebliesDetector.IsLoadedAny(DocumentManagementAssembly))
            {
                WebPartsAdaptersManager.InitAdaptersDynamically(DocumentSetContentsAdapter);
            }
        }

        public static List<UploadTargetData> GetUploadTargets(Page page)
        {
            var manager = System.Web.UI.WebControls.WebParts.WebPartManager.GetCurrentWebPartManager(page);

            // A page without a web part manager has no targets, which makes PageIsUsable false.
            if (manager == null)
            {
                return new List<UploadTargetData>();
            }

            var targets = new List<UploadTargetData>();
            foreach (var item in manager.WebParts)
            {
                var target = WebPartsAdaptersManager.GetTargetData(item);
                // A null result means the web part gives no target, and it is left out.
                if (target != null)
                {
                    targets.Add(target);
                }
            }

            return targets;
        }

        private static UploadTargetData GetTargetData(ListViewWebPart webPart)
        {
            // The cell ID prefixes MSOZoneCell_WebPart to the part's qualifier and becomes the key
            // in TargetsJSON. An empty WebId means the current web. ListName must hold a GUID, or
            // construction throws.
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
            // Reads a non-public field by name. The XSLT view part uses _rootFolder and the older
            // list view part uses rootFolder. A null value leaves FolderUrl empty, so the root
            // folder is targeted.
            return reader.GetStringField("_rootFolder");
        }

        private static string GetFolderUrl(ListViewWebPart webPart)
        {
            var reader = webPart.GetObjectReader();
            return reader.GetStringField("rootFolder");
        }
    }
}
