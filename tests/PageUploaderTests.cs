using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebPartPages;
using SOLMERA.DragNDropUpload.Controls;
using Xunit;

namespace SOLMERA.DragNDropUpload.Tests
{
    public class PageUploaderTests
    {
        private const string SubWeb = "ec33e7fb-bc6f-4d0b-8198-46c0581a1058";

        /// <summary>
        /// The parts of the stand-in site's page: two usable list views, then a minimized one, one of a list
        /// that is not a library, and one of a library that the user may not add to.
        /// </summary>
        private static Control[] StandInParts()
        {
            return new Control[]
                   {
                       new ListViewWebPart { Qualifier = "WPQ2", ListName = "{3ef88dbf-ba93-4732-8e6c-5a13baa52d57}" },
                       new XsltListViewWebPart { Qualifier = "WPQ3", WebId = new Guid(SubWeb), ListName = "{5727f467-c1c4-46f0-97ea-89dbc211cb8b}" },
                       new ListViewWebPart { Qualifier = "WPQ4", ListName = "{ee0802c6-aa0a-4792-9c42-90a99e986693}", ChromeState = PartChromeState.Minimized },
                       new ListViewWebPart { Qualifier = "WPQ5", ListName = "{3296f4db-8c16-4bd3-b73d-dba53fe3d900}" },
                       new XsltListViewWebPart { Qualifier = "WPQ6", ListName = "{c719efeb-5fdc-476f-9615-7a91c69d865c}" }
                   };
        }

        [Fact]
        public void PageHandsOverItsUsablePartsAsTargetsWithTheLimits()
        {
            var uploader = PageWith(true, StandInParts());

            Assert.True(uploader.PageIsUsable);
            var targets = uploader.Targets;
            Assert.Contains("\"MSOZoneCell_WebPartWPQ2\":{\"SiteId\":\"d8067951-03af-4f32-949a-95453702ec36\",\"WebID\":\"6e9783f5-30bc-4682-b530-19015cb2bf2b\"", targets);
            Assert.Contains("\"MSOZoneCell_WebPartWPQ3\":{\"SiteId\":\"d8067951-03af-4f32-949a-95453702ec36\",\"WebID\":\"" + SubWeb + "\"", targets);
            Assert.DoesNotContain("WPQ4", targets);
            Assert.DoesNotContain("WPQ5", targets);
            Assert.DoesNotContain("WPQ6", targets);
            Assert.Equal("{\"MaxFileSize\":\"50\",\"BlockedFileTypes\":[\"exe\",\"bat\",\"cmd\",\"vbs\"]}", uploader.UploaderLimitsJSON.Serialize());
        }

        [Fact]
        public void PageWithoutManagerOrUsablePartIsNotUsable()
        {
            Assert.False(PageWith(false, StandInParts()).PageIsUsable);
            Assert.False(PageWith(true, StandInParts()[3]).PageIsUsable);
        }

        [Theory]
        [InlineData("NTLM", "NTLM")]
        [InlineData("", "CLASSIC")]
        [InlineData(null, "DEFAULT")]
        public void ProgressModeFollowsTheUsersAuthentication(string authenticationType, string mode)
        {
            var uploader = PageWith(true);
            uploader.HostContext = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "default.aspx", "", TextWriter.Null));
            if (authenticationType != null)
            {
                uploader.HostContext.User = new GenericPrincipal(new GenericIdentity("user", authenticationType), null);
            }

            Assert.Equal(mode, uploader.ProgressMode);
        }

        private static Uploader PageWith(bool withManager, params Control[] parts)
        {
            var page = new Page();
            if (withManager)
            {
                page.Controls.Add(new WebPartManager());
            }

            foreach (var part in parts)
            {
                page.Controls.Add(part);
            }

            var uploader = new Uploader();
            page.Controls.Add(uploader);
            return uploader;
        }

        /// <summary>
        /// The uploader control as its view derives from it.
        /// </summary>
        private class Uploader : PageUploadsManager
        {
            public HttpContext HostContext { get; set; }

            protected override HttpContext Context
            {
                get { return HostContext; }
            }

            public string Targets
            {
                get { return TargetsJSON; }
            }
        }
    }
}
