/*
 * Makes a document set contents web part usable as an upload target by taking the first list view
 * web part among its child controls, delegating to whichever other adapter supports it, and
 * pointing the result's cell ID at the outer web part's zone cell.
 */
using Microsoft.Office.Server.WebControls;
using SOLMERA.DragNDropUpload.Extensibility;
using SOLMERA.DragNDropUpload.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using XsltListViewWebPart = Microsoft.SharePoint.WebPartPages.XsltListViewWebPart;

namespace SOLMERA.DragNDropUpload.SP2010.DocumentSetsIntegration
{
    public class DocumentSetContentsWebPartAdapter : IWebPartAdapter
    {
        public bool IsWebPartSupported(WebPart webPart)
        {
            return webPart is DocumentSetContentsWebPart;
        }

        public UploadTargetData GetTargetData(WebPart webPart, IEnumerable<IWebPartAdapter> otherAdapters)
        {
            // Callers must check IsWebPartSupported first, because for any other web part wp is
            // null.
            var wp = webPart as DocumentSetContentsWebPart;
            var childPart = wp.Controls.OfType<XsltListViewWebPart>().FirstOrDefault();
            UploadTargetData targetData = null;
            if (childPart != null)
            {
                var adapter = otherAdapters.FirstOrDefault(a => a.IsWebPartSupported(childPart));
                if (adapter != null)
                {
                    targetData = adapter.GetTargetData(childPart, otherAdapters);
                    targetData.WPCellID = "MSOZoneCell_WebPart" + wp.Qualifier;
                }
            }
            // Null when there is no nested list view or no adapter supports it.
            return targetData;
        }
    }
}
