// Stand-in for SharePoint 2010's web application (Microsoft.SharePoint.Administration): its upload limits,
// read from the site element of App_Data/site.xml.
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public class SPWebApplication
    {
        internal SPWebApplication(XElement site)
        {
            MaximumFileSize = (int)site.Attribute("maximumFileSize");
            BlockedFileExtensions = new Collection<string>(
                ((string)site.Attribute("blockedFileExtensions")).Split(';').ToList());
        }

        /// <summary>
        /// In megabytes.
        /// </summary>
        public int MaximumFileSize { get; private set; }
        public Collection<string> BlockedFileExtensions { get; private set; }
    }
}
