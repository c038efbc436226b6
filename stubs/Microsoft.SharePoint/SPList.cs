// Stand-in for SharePoint 2010's object model (Microsoft.SharePoint): lists and document libraries, as the
// project calls them. What a list is, and what the current user may do in it, comes from App_Data/site.xml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPListCollection : IEnumerable<SPList>
    {
        private readonly List<SPList> lists;

        internal SPListCollection(List<SPList> lists)
        {
            this.lists = lists;
        }

        public SPList this[Guid id]
        {
            get { return Find(l => l.ID == id, id.ToString()); }
        }

        public SPList this[string title]
        {
            get { return Find(l => l.Title.Equals(title, StringComparison.OrdinalIgnoreCase), title); }
        }

        private SPList Find(Func<SPList, bool> match, string name)
        {
            var list = lists.FirstOrDefault(match);
            if (list == null)
            {
                // Both indexers throw ArgumentException here for a missing list; SharePoint throws
                // SPException when no list has the given id.
                throw new ArgumentException("There is no list " + name + " in this web.");
            }

            return list;
        }

        public IEnumerator<SPList> GetEnumerator()
        {
            return lists.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SPList
    {
        private string permissions;

        internal static SPList Create(SPWeb web, XElement data)
        {
            var list = (string)data.Attribute("type") == "DocumentLibrary" ? new SPDocumentLibrary() : new SPList();
            list.Init(web, data);
            return list;
        }

        internal SPList()
        {
        }

        private void Init(SPWeb web, XElement data)
        {
            ParentWeb = web;
            ID = (Guid)data.Attribute("id");
            Title = (string)data.Attribute("title");
            BaseType = (SPBaseType)Enum.Parse(typeof(SPBaseType), (string)data.Attribute("type"));
            ForceCheckout = (bool?)data.Attribute("forceCheckout") ?? false;
            RootFolder = new SPFolder(this, (string)data.Attribute("url"));
            permissions = (string)data.Attribute("permissions");
        }

        internal SPWeb ParentWeb { get; private set; }
        /// <summary>
        /// Internal here; in SharePoint, ID and Title are public.
        /// </summary>
        internal Guid ID { get; private set; }
        internal string Title { get; private set; }
        public SPBaseType BaseType { get; private set; }
        public bool ForceCheckout { get; private set; }
        public SPFolder RootFolder { get; private set; }

        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            if (string.IsNullOrEmpty(permissions))
            {
                return false;
            }

            var granted = (SPBasePermissions)Enum.Parse(typeof(SPBasePermissions), permissions);
            return (granted & permissionMask) == permissionMask;
        }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary()
        {
        }
    }
}
