/*
 * Holds an SPSite and SPWeb pair and records which of them it opened, so Dispose releases only the
 * objects it owns. OpenWeb opens both from GUIDs, OpenWebOfCurrentSite opens only the web inside
 * the context site, and GetCurrent wraps the context web without owning either object. The other
 * members read lists and folders from the wrapped web, and after Dispose they fail because site
 * and web are null.
 */
using System;
using Microsoft.SharePoint;

namespace SOLMERA.DragNDropUpload.Utils
{
    public class WebGuard : IDisposable
    {
        private SPSite site;
        private bool siteOwned;
        private SPWeb web;
        private bool webOwned;
        private bool disposed;

        private WebGuard(SPWeb targetWeb, bool siteIsOwned, bool webIsOwned)
        {
            site = targetWeb.Site;
            siteOwned = siteIsOwned;
            web = targetWeb;
            webOwned = webIsOwned;
        }

        private WebGuard(Guid siteID, Guid webID)
        {
            site = new SPSite(siteID);
            siteOwned = true;

            web = site.OpenWeb(webID);
            webOwned = true;
        }

        public static WebGuard GetCurrent()
        {
            return new WebGuard(SPContext.Current.Web, false, false);
        }

        public DocumentLibraryAdapter GetDocumentLibraryByFolder(string webRelativeFolderUrl)
        {
            return new DocumentLibraryAdapter(this, webRelativeFolderUrl);
        }

        public DocumentLibraryAdapter GetDocumentLibraryByListId(Guid id)
        {
            return new DocumentLibraryAdapter(this, id);
        }

        public bool Disposed
        {
            get { return disposed; }
            private set { disposed = value; }
        }

        public void Dispose()
        {
            if (!Disposed)
            {
                // The web is released before its site, and only when this guard opened it.
                if (webOwned)
                {
                    web.Dispose();
                }

                web = null;

                if (siteOwned)
                {
                    site.Dispose();
                }

                site = null;
                Disposed = true;
            }
        }

        internal SPFolder GetFolder(string webRelativeFolderUrl)
        {
            return web.GetFolder(webRelativeFolderUrl);
        }

        internal SPList GetList(Guid guid)
        {
            return web.Lists[guid];
        }

        internal SPList GetList(string idOrTitle)
        {
            SPList list = null;
            try
            {
                // A string that is not a GUID, or a GUID with no matching list, throws here, and
                // the lookup is retried using the string as a list title.
                var id = new Guid(idOrTitle);
                list = web.Lists[id];
            }
            catch
            {
                list = web.Lists[idOrTitle];
            }

            return list;
        }

        internal static WebGuard OpenWebOfCurrentSite(Guid guid)
        {
            var site = SPContext.Current.Site;
            return new WebGuard(site.OpenWeb(guid), false, true);
        }

        public bool IsDocumentLibrary(string idOrTitle)
        {
            var list = GetList(idOrTitle);
            return list.BaseType == SPBaseType.DocumentLibrary;
        }

        public static WebGuard OpenWeb(Guid siteID, Guid webID)
        {
            return new WebGuard(siteID, webID);
        }

        public IDisposable AllowUnsafeUpdates()
        {
            // The previous values are captured so the returned lock restores them rather than
            // forcing false. This stops nested calls from switching the flags off early.
            var oldSiteUnsafeUpdates = site.AllowUnsafeUpdates;
            var oldWebUnsafeUpdates = web.AllowUnsafeUpdates;

            site.AllowUnsafeUpdates = true;
            web.AllowUnsafeUpdates = true;

            return new DisposingLock(
                () =>
                    {
                        site.AllowUnsafeUpdates = oldSiteUnsafeUpdates;
                        web.AllowUnsafeUpdates = oldWebUnsafeUpdates;
                    });
        }

        public bool CurrentUserCanUploadFilesInto(string idOrTitle)
        {
            var list = GetList(idOrTitle);
            // Checks only the AddListItems right on the list, for the current user.
            return list.DoesUserHavePermissions(SPBasePermissions.AddListItems);
        }
    }
}
