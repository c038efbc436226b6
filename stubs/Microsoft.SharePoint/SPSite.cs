// Stand-in for SharePoint 2010's object model (Microsoft.SharePoint), which can't be had here: the site
// collection, its webs and lists, as the project calls them. The contents come from App_Data/site.xml.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    public class SPContext
    {
        /// <summary>
        /// The request's site collection and its root web, the one the stand-in's pages live in.
        /// </summary>
        public static SPContext Current
        {
            get
            {
                // Each read builds a new context here, even when no HTTP request is under way;
                // SharePoint gives null outside a request.
                var site = new SPSite((Guid)SiteStore.Site.Attribute("id"));
                return new SPContext { Site = site, Web = site.OpenWeb((Guid)SiteStore.Site.Element("web").Attribute("id")) };
            }
        }

        public SPSite Site { get; private set; }
        public SPWeb Web { get; private set; }
    }

    public class SPSite : IDisposable
    {
        public SPSite(Guid id)
        {
            if ((Guid)SiteStore.Site.Attribute("id") != id)
            {
                throw new FileNotFoundException("There is no site collection with the id " + id);
            }

            ID = id;
            WebApplication = new SPWebApplication(SiteStore.Site);
        }

        public Guid ID { get; private set; }
        public SPWebApplication WebApplication { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }

        public SPWeb OpenWeb(Guid id)
        {
            var web = SiteStore.Site.Elements("web").FirstOrDefault(w => (Guid)w.Attribute("id") == id);
            if (web == null)
            {
                throw new FileNotFoundException("There is no web with the id " + id);
            }

            return new SPWeb(this, web);
        }

        /// <summary>
        /// Does nothing here; SharePoint's Dispose frees the site's unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        internal SPWeb(SPSite site, XElement data)
        {
            Site = site;
            ID = (Guid)data.Attribute("id");
            ServerRelativeUrl = (string)data.Attribute("url");
            Lists = new SPListCollection(data.Elements("list").Select(l => SPList.Create(this, l)).ToList());
        }

        public SPSite Site { get; private set; }
        public Guid ID { get; private set; }
        internal string ServerRelativeUrl { get; private set; }
        public SPListCollection Lists { get; private set; }
        public bool AllowUnsafeUpdates { get; set; }

        /// <summary>
        /// Takes a web-relative or a server-relative folder address; throws when the web has no such folder.
        /// </summary>
        public SPFolder GetFolder(string url)
        {
            var relative = url;
            if (url.StartsWith("/"))
            {
                relative = url.StartsWith(ServerRelativeUrl, StringComparison.OrdinalIgnoreCase)
                               ? url.Substring(ServerRelativeUrl.Length)
                               : string.Empty;
            }

            relative = relative.Trim('/');
            foreach (var list in Lists)
            {
                var root = list.RootFolder.Url;
                if (relative.Equals(root, StringComparison.OrdinalIgnoreCase)
                    || relative.StartsWith(root + "/", StringComparison.OrdinalIgnoreCase))
                {
                    var folder = new SPFolder(list, relative);
                    if (Directory.Exists(folder.Path))
                    {
                        return folder;
                    }
                }
            }

            // SharePoint's GetFolder does not throw for a missing folder; it returns a folder
            // whose Exists is false.
            throw new FileNotFoundException("There is no folder " + url + " in the web " + ServerRelativeUrl);
        }

        public void Dispose()
        {
        }
    }

    public enum SPBaseType
    {
        GenericList,
        DocumentLibrary
    }

    [Flags]
    public enum SPBasePermissions
    {
        AddListItems = 2
    }
}
