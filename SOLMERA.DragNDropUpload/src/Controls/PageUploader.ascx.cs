/*
 * Code-behind for a user control that finds the page's web parts able to receive uploaded files
 * and exposes them to the control's markup, together with the web application's upload limits and
 * a progress mode. WebPartsAnalizer builds the target list once per control instance and the list
 * is cached in targets. PageIsUsable, UploadTargets and TargetsJSON all read that one list, and
 * TargetsJSON needs the cache to be filled before it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using SOLMERA.DragNDropUpload.Utils;


// ReSharper disable InconsistentNaming
namespace SOLMERA.DragNDropUpload.Controls
{
    public class PageUploadsManager : UserControl
    {
        /// <summary>
        /// Null until PageIsUsable is first read; after that it holds whether any target was found.
        /// </summary>
        private bool? pageIsUsable = null;
        private List<UploadTargetData> targets;

        /// <summary>
        /// File uploader UI progress mode. Subject to change.
        /// </summary>
        public string ProgressMode
        {
            get
            {
                // Stays DEFAULT when there is no user or no identity. Otherwise a non-empty
                // authentication type gives NTLM and an empty one gives CLASSIC.
                string val = "DEFAULT";

                if (this.Context.User != null)
                {
                    if (this.Context.User.Identity != null)
                    {
                        if (!string.IsNullOrEmpty(this.Context.User.Identity.AuthenticationType))
                        {
                            val = "NTLM";
                        }
                        else
                        {
                            val = "CLASSIC";
                        }
                    }
                }

                return val;
            }
        }

        protected List<UploadTargetData> UploadTargets
        {
            get
            {
                if (targets == null) 
                {
                    targets = WebPartsAnalizer.GetUploadTargets(this.Page);
                }

                return targets;
            }
        }

        /// <summary>
        /// Tells if page is usable for uploading or not. 
        /// It analyzes if there are any web parts that shows files 
        /// that could be uploaded by this uploader.
        /// </summary>
        public bool PageIsUsable
        {
            get
            {
                // Computed on the first read only, so later reads reuse the first answer.
                if (!pageIsUsable.HasValue)
                {
                    pageIsUsable = DetectForPageDocLibWebParts();
                }

                return pageIsUsable.GetValueOrDefault();
            }
        }

        protected String TargetsJSON
        {
            get
            {
                var targets = new Dictionary<string, UploadTargetData>();
                // Reads the field rather than UploadTargets, so UploadTargets or PageIsUsable must
                // have been read earlier. Add throws if two targets share a WPCellID.
                foreach (var target in this.targets)
                {
                    targets.Add(target.WPCellID, target);
                }

                return SimpleJSON.Create(targets).Serialize();
            }
        }

        private bool DetectForPageDocLibWebParts()
        {
            return UploadTargets.Count > 0;
        }

        public SimpleJSON UploaderLimitsJSON
        {
            get
            {
                var webApp = SPContext.Current.Site.WebApplication;
                // Serializes as an object whose BlockedFileTypes is a JSON array of extension
                // strings. SimpleJSON quotes every scalar, so MaxFileSize arrives as a string.
                return new SimpleJSON()
                           .Set("MaxFileSize", webApp.MaximumFileSize)
                           .Set("BlockedFileTypes",
                                SimpleJSON.Create(webApp.BlockedFileExtensions.ToArray()));

            }
        }



    };
}
