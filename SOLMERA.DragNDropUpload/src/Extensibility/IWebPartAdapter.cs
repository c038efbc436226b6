/*
 * Contract for recognizing a web part and working out its upload target; the other registered
 * adapters are passed in so an implementation can consult them.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls.WebParts;

namespace SOLMERA.DragNDropUpload.Extensibility
{
    public interface IWebPartAdapter
    {
        bool IsWebPartSupported(WebPart webPart);
        SOLMERA.DragNDropUpload.Utils.UploadTargetData GetTargetData(WebPart webPart, IEnumerable<IWebPartAdapter> otherAdapters);
    }
}
