// Stand-in for SharePoint Server's document set contents web part (Microsoft.Office.DocumentManagement):
// it shows a document set's folder through the XSLT list view part that it holds among its child controls.
namespace Microsoft.Office.Server.WebControls
{
    public class DocumentSetContentsWebPart : Microsoft.SharePoint.WebPartPages.WebPart
    {
    }
}
