/*
 * Drives the upload handler as a request would. Post wraps a verb, a query string and a body in a
 * worker request, runs UploadHandlerImpl.ProcessRequest on a new HttpContext, and returns the text
 * written to the response. Files land under App_Data/Files, where each test reads them back, and
 * each file's check-out level is kept in static memory. Because the tests share that disk and
 * static state, the assembly turns off parallel test runs.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using SOLMERA.DragNDropUpload.Handlers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLMERA.DragNDropUpload.Tests
{
    public class UploadHandlerTests
    {
        /// <summary>
        /// Names the test site's collection and its root web; SharedDocuments adds the root web's
        /// library to it.
        /// </summary>
        private const string RootWeb = "siteId=d8067951-03af-4f32-949a-95453702ec36&webId=6e9783f5-30bc-4682-b530-19015cb2bf2b";
        private const string SharedDocuments = RootWeb + "&listId=3ef88dbf-ba93-4732-8e6c-5a13baa52d57";

        [Fact]
        public void PostSavesTheFileIntoTheLibraryAndRepliesOk()
        {
            var path = LibraryFile("Shared Documents/O'Brien.txt");
            // Deleting the file first keeps a file left by an earlier run from making the add fail
            // with the already-exists error.
            File.Delete(path);

            var reply = Post("POST", SharedDocuments + "&fileName=O'Brien.txt", "quarterly");

            Assert.Contains("\"result\":\"ok\"", reply);
            // The apostrophe must come back unescaped, because \' is not a valid JSON escape.
            Assert.DoesNotContain(@"\'", reply);
            Assert.Equal("quarterly", File.ReadAllText(path));
        }

        [Fact]
        public void PostWithFolderUrlSavesIntoThatFolderOfTheWebsLibrary()
        {
            var path = LibraryFile("projects/Documents/Proposal/plan.txt");
            File.Delete(path);

            // folderUrl is server-relative: %2f decodes to /, giving /projects/Documents/Proposal,
            // a folder of the sub-web's library, which is where LibraryFile expects plan.txt.
            var reply = Post("POST", "siteId=d8067951-03af-4f32-949a-95453702ec36&webId=ec33e7fb-bc6f-4d0b-8198-46c0581a1058"
                                     + "&listId=5727f467-c1c4-46f0-97ea-89dbc211cb8b&folderUrl=%2fprojects%2fDocuments%2fProposal&fileName=plan.txt", "draft");

            Assert.Contains("\"result\":\"ok\"", reply);
            Assert.Equal("draft", File.ReadAllText(path));
        }

        [Fact]
        public void PostOfAnExistingNameReplacesTheFileOnlyWithOverwriteInALibraryThatForcesCheckOut()
        {
            var query = RootWeb + "&listId=ee0802c6-aa0a-4792-9c42-90a99e986693&fileName=policy.txt";
            File.Delete(LibraryFile("Policies/policy.txt"));
            Post("POST", query, "first");

            // The first post's reply is not checked. The second post, without overwrite, meets the
            // file that the first one made.
            Assert.Contains("already exists", Post("POST", query, "second"));
            // This library forces check-out, and SaveBinary refuses a file that is not checked
            // out, so the ok reply requires the handler to check the file out before it saves.
            var reply = Post("POST", query + "&overwrite=true", "second");

            Assert.Contains("\"result\":\"ok\"", reply);
            Assert.Equal("second", File.ReadAllText(LibraryFile("Policies/policy.txt")));
        }

        [Theory]
        [InlineData("GET", SharedDocuments, "text", "only post requests")]
        [InlineData("POST", SharedDocuments, "", "zero-length")]
        [InlineData("POST", "siteId=00000000-0000-0000-0000-000000000001&webId=6e9783f5-30bc-4682-b530-19015cb2bf2b&listId=3ef88dbf-ba93-4732-8e6c-5a13baa52d57", "text", "There is no")]
        [InlineData("POST", RootWeb + "&listId=00000000-0000-0000-0000-000000000001", "text", "There is no")]
        [InlineData("POST", SharedDocuments + "&folderUrl=Shared%20Documents%2fMissing", "text", "There is no")]
        [InlineData("POST", RootWeb + "&listId=3296f4db-8c16-4bd3-b73d-dba53fe3d900", "text", "not in a document library")]
        public void RepliesErrorWithTheMessage(string verb, string query, string body, string message)
        {
            // Each case stops at a different step: the verb, an empty body, an unknown site
            // collection, an unknown list, a folder the library lacks, and a list that is not a
            // library. The three "There is no" texts begin the exception messages that SPSite,
            // SPListCollection and GetFolder throw, so the reply carries the exception's message.
            var reply = Post(verb, query + "&fileName=refused.txt", body);

            Assert.Contains("\"result\":\"error\"", reply);
            Assert.Contains(message, reply);
        }

        private static string LibraryFile(string serverRelativeUrl)
        {
            // Mirrors SiteStore.PathOf, placing the server-relative address under App_Data/Files;
            // callers pass it without the leading slash.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Files", serverRelativeUrl);
        }

        private static string Post(string verb, string query, string body)
        {
            var output = new StringWriter();
            var context = new HttpContext(new HandlerRequest(verb, query, Encoding.UTF8.GetBytes(body), output));
            new UploadHandlerImpl().ProcessRequest(context);
            // The response is buffered, so it reaches output only on Flush; without this the reply
            // would be read before anything was written.
            context.Response.Flush();
            return output.ToString();
        }

        /// <summary>
        /// A request as the host hands it to the handler: verb, query string and body.
        /// </summary>
        private class HandlerRequest : SimpleWorkerRequest
        {
            private readonly string verb;
            private readonly byte[] body;

            /// <summary>
            /// The base request gets the handler's address under _layouts as its page and the query
            /// as given; the overrides below replace its verb and body.
            /// </summary>
            public HandlerRequest(string verb, string query, byte[] body, TextWriter output)
                : base("/", AppDomain.CurrentDomain.BaseDirectory, "_layouts/SOLMERA.DNDUpload/UploadHandler.ashx", query, output)
            {
                this.verb = verb;
                this.body = body;
            }

            public override string GetHttpVerbName()
            {
                return verb;
            }

            public override string GetKnownRequestHeader(int index)
            {
                // HttpRequest takes the body's length from Content-Length, so this reports the
                // preloaded body's size, for example 0 in the empty-body case.
                return index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                // With the whole body preloaded, the request reads nothing more from the worker.
                return true;
            }
        }
    }
}
