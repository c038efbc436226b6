// Stand-in for SharePoint 2010's object model (Microsoft.SharePoint): folders and files of a list, as the
// project calls them. Files are real files under App_Data/Files; their levels are held in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.SharePoint
{
    public class SPFolder
    {
        internal SPFolder(SPList list, string webRelativeUrl)
        {
            List = list;
            Url = webRelativeUrl;
            Path = SiteStore.PathOf(ServerRelativeUrl);
            Files = new SPFileCollection(this);
        }

        internal SPList List { get; private set; }
        internal string Path { get; private set; }
        public string Url { get; private set; }
        public SPFileCollection Files { get; private set; }

        public Guid ParentListId
        {
            get { return List.ID; }
        }

        internal string ServerRelativeUrl
        {
            get { return List.ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/" + Url; }
        }
    }

    public class SPFileCollection : IEnumerable<SPFile>
    {
        private readonly SPFolder folder;

        internal SPFileCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        public SPFile Add(string urlOfFile, Stream file)
        {
            if (string.IsNullOrEmpty(urlOfFile) || urlOfFile != System.IO.Path.GetFileName(urlOfFile))
            {
                throw new ArgumentException("The file name is not valid: " + urlOfFile);
            }

            var path = System.IO.Path.Combine(folder.Path, urlOfFile);
            if (File.Exists(path))
            {
                // A clashing name throws IOException here; SharePoint throws SPException.
                throw new IOException("A file named " + urlOfFile + " already exists in " + folder.Url);
            }

            using (var target = File.Create(path))
            {
                file.CopyTo(target);
            }

            var added = new SPFile(folder, path);
            // New files are published here even where the library forces check-out; SharePoint
            // leaves such a file checked out to the user who added it.
            added.Level = SPFileLevel.Published;
            return added;
        }

        public IEnumerator<SPFile> GetEnumerator()
        {
            return Directory.GetFiles(folder.Path).Select(p => new SPFile(folder, p)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class SPFile
    {
        private readonly SPFolder folder;
        private readonly string path;

        internal SPFile(SPFolder folder, string path)
        {
            this.folder = folder;
            this.path = path;
        }

        public string Name
        {
            get { return Path.GetFileName(path); }
        }

        public SPFileLevel Level
        {
            get { return SiteStore.GetLevel(path); }
            internal set { SiteStore.SetLevel(path, value); }
        }

        public void CheckOut()
        {
            if (Level == SPFileLevel.Checkout)
            {
                throw new InvalidOperationException("The file " + Name + " is already checked out.");
            }

            Level = SPFileLevel.Checkout;
        }

        /// <summary>
        /// Replaces the file's bytes; in a library that forces check-out the file must be checked out first.
        /// </summary>
        public void SaveBinary(Stream file)
        {
            if (folder.List.ForceCheckout && Level != SPFileLevel.Checkout)
            {
                throw new InvalidOperationException("The file " + Name + " must be checked out before it is saved.");
            }

            using (var target = File.Create(path))
            {
                file.CopyTo(target);
            }
        }

        public void CheckIn(string comment, SPCheckinType checkinType)
        {
            if (Level != SPFileLevel.Checkout)
            {
                throw new InvalidOperationException("The file " + Name + " is not checked out.");
            }

            // The comment and the check-in type are dropped here; SharePoint records them with the
            // new version.
            Level = SPFileLevel.Published;
        }

        public void Publish(string comment)
        {
            if (Level == SPFileLevel.Checkout)
            {
                throw new InvalidOperationException("The file " + Name + " must be checked in before it is published.");
            }

            Level = SPFileLevel.Published;
        }
    }

    public enum SPFileLevel
    {
        Published,
        Checkout
    }

    public enum SPCheckinType
    {
        MajorCheckIn
    }
}
