// Part of the stand-in for SharePoint 2010's object model (Microsoft.SharePoint): where the stand-in keeps
// its one site collection. It is read once from App_Data/site.xml under the application's folder; each
// list's folders are kept as real folders under App_Data/Files, at their server-relative address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class SiteStore
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, SPFileLevel> levels = new Dictionary<string, SPFileLevel>();
        private static XElement site;

        private static string AppData
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"); }
        }

        internal static XElement Site
        {
            get
            {
                lock (sync)
                {
                    if (site == null)
                    {
                        site = XElement.Load(Path.Combine(AppData, "site.xml"));
                        foreach (var web in site.Elements("web"))
                        {
                            foreach (var list in web.Elements("list"))
                            {
                                var listUrl = ((string)web.Attribute("url")).TrimEnd('/') + "/" + (string)list.Attribute("url");
                                Directory.CreateDirectory(PathOf(listUrl));
                                foreach (var folder in list.Elements("folder"))
                                {
                                    Directory.CreateDirectory(PathOf(listUrl + "/" + (string)folder.Attribute("url")));
                                }
                            }
                        }
                    }

                    return site;
                }
            }
        }

        internal static string PathOf(string serverRelativeUrl)
        {
            return Path.Combine(AppData, "Files", serverRelativeUrl.TrimStart('/'));
        }

        /// <summary>
        /// A file that no check-out or check-in has touched is published.
        /// </summary>
        internal static SPFileLevel GetLevel(string path)
        {
            lock (sync)
            {
                SPFileLevel level;
                return levels.TryGetValue(path, out level) ? level : SPFileLevel.Published;
            }
        }

        internal static void SetLevel(string path, SPFileLevel level)
        {
            lock (sync)
            {
                levels[path] = level;
            }
        }
    }
}
