/*
 * HTTP handler that saves a POSTed request body as a file in a SharePoint document library and
 * answers with a JSON status object. The query string supplies the site, web, list, optional
 * folder, file name and overwrite flag. WebGuard opens the web, a DocumentLibraryAdapter picks the
 * folder and writes the file, and SendReply writes the result. Exceptions, including malformed
 * GUIDs, end in the catch block, so failures are reported as JSON with result set to error rather
 * than by status code.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using SOLMERA.DragNDropUpload.Controls;
using SOLMERA.DragNDropUpload.Utils;

namespace SOLMERA.DragNDropUpload.Handlers
{
    public class UploadHandlerImpl : IHttpHandler
    {
        /// <summary>
        /// The handler keeps no per-request state in fields, so one instance may serve many
        /// requests.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                var request = context.Request;

                if (!request.HttpMethod.Equals("POST", StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new InvalidOperationException("This handler supports only post requests");
                }

                if (request.ContentLength == 0)
                {
                    throw new InvalidOperationException(
                        "Uploading of empty files, folders, and other zero-length objects does not supported.");
                }

                // A missing or malformed GUID throws here and is reported through the catch block.
                // listId is parsed even when folderUrl is given.
                var siteId = new Guid(request.QueryString["siteId"]);
                var webId = new Guid(request.QueryString["webId"]);
                var listId = new Guid(request.QueryString["listId"]);
                var folderUrl = request.QueryString["folderUrl"];
                var fileName = HttpUtility.UrlDecode(request.QueryString["fileName"] ?? string.Empty);

                bool overwrite = false;

                // Only true or false, in any casing, gives a value. A missing or unparsable flag
                // leaves overwrite false.
                if (!bool.TryParse((request.QueryString["overwrite"] ?? "false").ToLowerInvariant(), out overwrite))
                {
                    overwrite = false;
                }

                using (var web = WebGuard.OpenWeb(siteId, webId))
                {
                    // With a folder URL, the library is the one that owns that folder. Otherwise
                    // files go to the root folder of the list named by listId.
                    var docLib = string.IsNullOrEmpty(folderUrl)
                                     ? web.GetDocumentLibraryByListId(listId)
                                     : web.GetDocumentLibraryByFolder(folderUrl);

                    if (!docLib.SaveFile(fileName, request.InputStream, overwrite))
                    {
                        throw new InvalidOperationException("A file with the same name already exists.");
                    }
                }

                // fileUrl carries only the decoded file name, not a full URL.
                SendReply(context, new SimpleJSON()
                                       .Set("result", "ok")
                                       .Set("message", "File uploaded successfuly")
                                       .Set("fileUrl", fileName)
                    );
            }
            catch (Exception ex)
            {
                SendReply(context, new SimpleJSON()
                                       .Set("result", "error")
                                       .Set("message", ex.Message)
                                       .Set("callStack", ex.StackTrace)
                    );
            }
        }

        private void SendReply(HttpContext ctx, SimpleJSON obj)
        {
            ctx.Response.ContentType = "text/json";
            ctx.Response.ContentEncoding = System.Text.Encoding.UTF8;
            ctx.Response.Write(obj.Serialize());
        }
    }
}
