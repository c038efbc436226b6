/*
 * Binds a SharePoint document library and one of its folders and saves streams into that folder.
 * The folder is chosen either by a web-relative folder URL or by list ID, which gives the root
 * folder. The adapter reads the web through the WebGuard that created it, so that guard must not
 * be disposed while the adapter is in use. Both constructors throw when the list is not a document
 * library.
 */
using System;
using System.IO;
using Microsoft.SharePoint;

namespace SOLMERA.DragNDropUpload.Utils
{

    public class DocumentLibraryAdapter
    {
        private WebGuard webGuard;
        private SPFolder folder;
        private SPDocumentLibrary library;
        public string TargetFolderUrl { get; private set; }

        public DocumentLibraryAdapter(WebGuard guard, string webRelativeFolderUrl)
        {
            this.webGuard = guard;
            this.TargetFolderUrl = webRelativeFolderUrl;
            folder = webGuard.GetFolder(webRelativeFolderUrl);
            library = webGuard.GetList(folder.ParentListId) as SPDocumentLibrary;

            if (library == null)
            {
                throw new Exception("Specified folder is not in a document library");
            }
        }

        public DocumentLibraryAdapter(WebGuard guard, Guid id)
        {
            this.webGuard = guard;
            library = webGuard.GetList(id) as SPDocumentLibrary;

            if (library == null)
            {
                throw new Exception("Specified folder is not in a document library");
            }

            folder = library.RootFolder;
            TargetFolderUrl = folder.Url;
        }

        public bool SaveFile(string fileName, Stream stream, bool overwrite)
        {
            // Raises AllowUnsafeUpdates on the site and web for the duration of the write. The
            // earlier values are restored when the using block ends, whether by return or by
            // exception.
            using (webGuard.AllowUnsafeUpdates())
            {
                foreach (SPFile file in folder.Files)
                {
                    // Names are compared case-insensitively, so Report.docx matches an existing
                    // report.DOCX. A match without overwrite returns false and writes nothing.
                    if (file.Name.Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (overwrite)
                        {
                            UpdateFileStream(file, stream);
                            return true;
                        }

                        return false;
                    }
                }

                folder.Files.Add(
                    /*url*/ fileName,
                    /*contents*/ stream
                    );

                return true;
            }
        }

        private void UpdateFileStream(SPFile file, Stream stream)
        {
             // With forced checkout, the file is checked out before SaveBinary and checked in as a
             // major version afterwards. Publish then runs only if the file is still below the
             // Published level.
             if (library.ForceCheckout)
             {
                 file.CheckOut();
             }
            
             file.SaveBinary(stream);

             if (library.ForceCheckout)
             {
                 file.CheckIn("Uploaded by drag&drop", SPCheckinType.MajorCheckIn);
             }

             if (file.Level != SPFileLevel.Published)
             {
                 file.Publish("Uploaded by drag&drop ant published then automatically");
             }
        }
    }
}
