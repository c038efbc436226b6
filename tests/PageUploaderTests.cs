/*
 * Tests the page side of the uploader. Each test builds a bare Page with an optional
 * WebPartManager, some SharePoint web parts and an Uploader subclass added last, then reads what
 * the uploader or WebPartsAnalizer derives from that page. The parts name lists of the test site
 * by id, so which of them become targets follows from that site's data. Adapters are registered
 * through static methods of WebPartsAdaptersManager, not through the page. The Uploader subclass
 * overrides Context so that a test can supply the HttpContext whose user sets the progress mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.Office.Server.WebControls;
using Microsoft.SharePoint.WebPartPages;
using SOLMERA.DragNDropUpload.Controls;
using SOLMERA.DragNDropUpload.Extensibility;
using SOLMERA.DragNDropUpload.Utils;
using Xunit;

namespace SOLMERA.DragNDropUpload.Tests
{
    public class PageUploaderTests
    {
        private const string SubWeb = "ec33e7fb-bc6f-4d0b-8198-46c0581a1058";
        private const string SubWebDocuments = "5727f467-c1c4-46f0-97ea-89dbc211cb8b";

        /// <summary>
        /// The parts of the stand-in site's page: two usable list views, then a minimized one, one of a list
        /// that is not a library, one of a library that the user may not add to, and a document set's contents.
        /// </summary>
        private static Control[] StandInParts()
        {
            // ListName appears with braces (WPQ2) and without (WPQ3), and new Guid parses both
            // forms alike; a WebId left empty means the page's own web.
            return new Control[]
                   {
                       new ListViewWebPart { Qualifier = "WPQ2", ListName = "{3ef88dbf-ba93-4732-8e6c-5a13baa52d57}" },
                       new XsltListViewWebPart { Qualifier = "WPQ3", WebId = new Guid(SubWeb), ListName = SubWebDocuments },
                       new ListViewWebPart { Qualifier = "WPQ4", ListName = "{ee0802c6-aa0a-4792-9c42-90a99e986693}", ChromeState = PartChromeState.Minimized },
                       new ListViewWebPart { Qualifier = "WPQ5", ListName = "{3296f4db-8c16-4bd3-b73d-dba53fe3d900}" },
                       new XsltListViewWebPart { Qualifier = "WPQ6", ListName = "{c719efeb-5fdc-476f-9615-7a91c69d865c}" },
                       new DocumentSetContentsWebPart { Qualifier = "WPQ7", WebId = new Guid(SubWeb), ListName = SubWebDocuments, DocumentSetUrl = "/projects/Documents/Proposal" }
                   };
        }

        [Fact]
        public void PageHandsOverItsUsablePartsAsTargetsWithTheLimits()
        {
            var uploader = PageWith(true, StandInParts());

            Assert.True(uploader.PageIsUsable);
            // Targets is a JSON object keyed by each part's cell id, MSOZoneCell_WebPart followed
            // by its Qualifier, which is the id that WebPart.Render writes. The checks below cover
            // only the start of each entry, the site and web ids.
            var targets = uploader.Targets;
            Assert.Contains("\"MSOZoneCell_WebPartWPQ2\":{\"SiteId\":\"d8067951-03af-4f32-949a-95453702ec36\",\"WebID\":\"6e9783f5-30bc-4682-b530-19015cb2bf2b\"", targets);
            Assert.Contains("\"MSOZoneCell_WebPartWPQ3\":{\"SiteId\":\"d8067951-03af-4f32-949a-95453702ec36\",\"WebID\":\"" + SubWeb + "\"", targets);
            // Each excluded part is checked by its qualifier alone, so no other key or value in
            // the JSON may contain that text.
            Assert.DoesNotContain("WPQ4", targets);
            Assert.DoesNotContain("WPQ5", targets);
            Assert.DoesNotContain("WPQ6", targets);
            // The limits come from the site element's maximumFileSize and blockedFileExtensions,
            // read by SPWebApplication; MaxFileSize is serialized as a string, not a number.
            Assert.Equal("{\"MaxFileSize\":\"50\",\"BlockedFileTypes\":[\"exe\",\"bat\",\"cmd\",\"vbs\"]}", uploader.UploaderLimitsJSON.Serialize());
        }

        [Fact]
        public void DocumentSetPartIsATargetForItsInnerViewsFolderUnderItsOwnCell()
        {
            var targets = WebPartsAnalizer.GetUploadTargets(PageWith(true, StandInParts()).Page);

            // WebPartManager.WebParts does not look inside web parts, so the XsltListViewWebPart
            // that WPQ7 creates is not a target of its own. The target appears under WPQ7's cell,
            // with the web, list and folder it passed to that inner view.
            var documentSet = targets.Single(t => t.WPCellID == "MSOZoneCell_WebPartWPQ7");
            Assert.Equal(new Guid(SubWeb), documentSet.WebID);
            Assert.Equal(new Guid(SubWebDocuments), documentSet.ListID);
            Assert.Equal("/projects/Documents/Proposal", documentSet.FolderUrl);
        }

        [Fact]
        public void ManagerRegistersAnAdapterOnceAndAsksTheFirstThatSupportsAPart()
        {
            var part = new OtherPart();
            var targets = WebPartsAnalizer.GetUploadTargets(PageWith(true, StandInParts().Concat(new[] { part }).ToArray()).Page);
            // With WPQ4 to WPQ6 refused as in the first test, the 3 targets are WPQ2, WPQ3 and
            // WPQ7. The count must be taken before the registration below, because FirstAdapter
            // accepts OtherPart.
            Assert.Equal(3, targets.Count); // the program's own adapters are registered first, and take no OtherPart

            // Four names: one that cannot be loaded, a type that is not an IWebPartAdapter, and
            // FirstAdapter twice. The following lines run only if this call passes over the first
            // two without throwing.
            WebPartsAdaptersManager.InitAdaptersDynamically(
                "No.Such.Adapter, NoSuchAssembly", typeof(object).AssemblyQualifiedName,
                typeof(FirstAdapter).AssemblyQualifiedName, typeof(FirstAdapter).AssemblyQualifiedName);
            var second = new SecondAdapter();
            // The same SecondAdapter instance is passed twice.
            WebPartsAdaptersManager.InitAdapters(second, second);

            // SecondAdapter inherits IsWebPartSupported and so accepts OtherPart too. Had it
            // answered, the title would read SecondAdapter, so the answer comes from FirstAdapter,
            // which was registered earlier.
            Assert.Equal("FirstAdapter", WebPartsAdaptersManager.GetTargetData(part).Title);
            // Each adapter was handed over twice, yet exactly one SecondAdapter and one object of
            // type FirstAdapter itself appear in the list that the chosen adapter receives.
            Assert.Single(FirstAdapter.Asked.OfType<SecondAdapter>());
            Assert.Single(FirstAdapter.Asked, a => a.GetType() == typeof(FirstAdapter));
        }

        [Fact]
        public void PageWithoutManagerOrUsablePartIsNotUsable()
        {
            Assert.False(PageWith(false, StandInParts()).PageIsUsable);
            // StandInParts()[3] is WPQ5, the view of a list that is not a library. A manager with
            // only that part still leaves the page unusable.
            Assert.False(PageWith(true, StandInParts()[3]).PageIsUsable);
        }

        [Theory]
        [InlineData("NTLM", "NTLM")]
        [InlineData("", "CLASSIC")]
        [InlineData(null, "DEFAULT")]
        public void ProgressModeFollowsTheUsersAuthentication(string authenticationType, string mode)
        {
            var uploader = PageWith(true);
            // The page never runs a request, so HostContext supplies the context. When
            // authenticationType is null no User is set at all, which gives DEFAULT.
            uploader.HostContext = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "default.aspx", "", TextWriter.Null));
            if (authenticationType != null)
            {
                uploader.HostContext.User = new GenericPrincipal(new GenericIdentity("user", authenticationType), null);
            }

            Assert.Equal(mode, uploader.ProgressMode);
        }

        private static Uploader PageWith(bool withManager, params Control[] parts)
        {
            // Parts go straight onto the page rather than into zones, and the uploader is added
            // last.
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
        /// A plain ASP.NET WebPart that none of the program's own adapters supports.
        /// </summary>
        private class OtherPart : System.Web.UI.WebControls.WebParts.WebPart
        {
        }

        /// <summary>
        /// Supports only OtherPart, and keeps the adapters it is handed.
        /// </summary>
        private class FirstAdapter : IWebPartAdapter
        {
            /// <summary>
            /// Static, and overwritten by every GetTargetData call, so it holds the list from the
            /// latest call on any instance, SecondAdapter included.
            /// </summary>
            public static IEnumerable<IWebPartAdapter> Asked { get; private set; }

            public bool IsWebPartSupported(System.Web.UI.WebControls.WebParts.WebPart webPart)
            {
                return webPart is OtherPart;
            }

            public UploadTargetData GetTargetData(System.Web.UI.WebControls.WebParts.WebPart webPart, IEnumerable<IWebPartAdapter> otherAdapters)
            {
                Asked = otherAdapters;
                return new UploadTargetData { Title = GetType().Name };
            }
        }

        private class SecondAdapter : FirstAdapter
        {
        }

        /// <summary>
        /// The uploader control as its view derives from it.
        /// </summary>
        private class Uploader : PageUploadsManager
        {
            public HttpContext HostContext { get; set; }

            protected override HttpContext Context
            {
                // Returns null unless a test sets HostContext.
                get { return HostContext; }
            }

            public string Targets
            {
                // Makes the protected TargetsJSON readable by the tests.
                get { return TargetsJSON; }
            }
        }
    }
}
