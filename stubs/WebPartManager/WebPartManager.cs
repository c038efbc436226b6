// Stand-in for ASP.NET's WebPartManager (System.Web), which Mono's System.Web lacks: the page's manager of
// web parts, as the project calls it.
using System.Collections.Generic;
using System.Linq;

namespace System.Web.UI.WebControls.WebParts
{
    public class WebPartManager : Control
    {
        public static WebPartManager GetCurrentWebPartManager(Page page)
        {
            return Find<WebPartManager>(page).FirstOrDefault();
        }

        /// <summary>
        /// The page's web parts; controls inside a web part are not among them.
        /// </summary>
        public IEnumerable<WebPart> WebParts
        {
            get { return Find<WebPart>(Page); }
        }

        private static IEnumerable<T> Find<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                {
                    yield return (T)control;
                }

                if (!(control is WebPart))
                {
                    foreach (var inner in Find<T>(control))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }
}
