/*
 * Drives the repository side of the service. It covers uploading into Projects/Tests, downloading
 * the current copy or a kept revision, folder listings and child details, existence and overwrite
 * checks, deletion, password-protected comparison, file lists built from paths and run suites, and
 * refusals. Upload and Download wrap the service calls with a fixed folder and times. Each test
 * logs in through the shared base before it touches any files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TA.SOLMEZO.CMS.BL;
using TA.SOLMEZO.CMS.BL.DataContract;
using TA.SOLMEZO.CmsService;
using TA.SOLMEZO.RMS.BL;
using Xunit;

namespace CmsService.Tests
{
    public class RmsTests : ServiceTestBase
    {
        private const string Folder = "Projects/Tests";

        private FileResult Upload(ClientInfo client, string fileName, string text)
        {
            // The update time is built from the content, so a test can tell which upload a
            // revision came from by reading its GmtFileUpdateDateTime.
            return Service.UploadFile(new RemoteFileInfo { FileName = fileName, FolderPath = Folder, Client = client, FileByteStream = new MemoryStream(Encoding.UTF8.GetBytes(text)), GmtFileCreateDateTime = "2026-01-01 00:00:00", GmtFileUpdateDateTime = "updated " + text, BackupFileTime = "2026-01-03 00:00:00" });
        }

        private RemoteFileInfo Download(ClientInfo client, string fileName, string revision)
        {
            // FileId "0" asks for the current copy; a positive number asks for that kept revision.
            return Service.DownloadFile(new DownloadRequest { FileName = fileName, FolderPath = Folder, FileId = revision, Client = client });
        }

        [Fact]
        public void UploadThenDownload_KeepsReplacedContentAsRevision()
        {
            ClientInfo alice = Login("alice");
            Upload(alice, "a.txt", "one");
            // Uploading over a.txt again keeps the replaced content "one" as revision 1, while
            // revision 0 holds the newest upload.
            Assert.True(Upload(alice, "a.txt", "two").IsSuccess);

            RemoteFileInfo current = Download(alice, "a.txt", "0");
            RemoteFileInfo first = Download(alice, "a.txt", "1");

            Assert.Equal("two", new StreamReader(current.FileByteStream).ReadToEnd());
            // The checksum is the uppercase hex MD5 of the file bytes with no separators, here of
            // the UTF-8 bytes of "two".
            Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("two"))).Replace("-", ""), current.CheckSum);
            Assert.Equal("2026-01-01 00:00:00", current.GmtFileCreateDateTime);
            Assert.Equal("updated two", current.GmtFileUpdateDateTime);
            Assert.Equal("one", new StreamReader(first.FileByteStream).ReadToEnd());
            Assert.Equal("updated one", first.GmtFileUpdateDateTime);
            // Each download result holds a stream, so both results are disposed.
            current.Dispose();
            first.Dispose();
        }

        [Fact]
        public void GetRootDirectoryList_GivesReadableTopFolders()
        {
            Upload(Login("alice"), "a.txt", "one");
            Directory.CreateDirectory(Settings + "Repository/Other");

            // A folder created directly under Repository that bob cannot read is left out; he gets
            // only Projects.
            Assert.Equal(new[] { "Projects" }, Service.GetRootDirectoryList(Login("bob")).Value.FolderNames);
        }

        [Fact]
        public void GetUnionofFolderPermissionsWithChildDetails_GivesPermissionAndChildren()
        {
            ClientInfo alice = Login("alice");
            Upload(alice, "a.txt", "one");
            Upload(alice, "a.txt", "two");

            FolderDetail detail = Service.GetUnionofFolderPermissionsWithChildDetails(alice, Folder).Value;

            Assert.True(detail.Folder.CanWrite);
            RMSFileInfo child = detail.Children.Single();
            Assert.Equal("a.txt", child.FileName);
            // Two uploads leave one kept revision, numbered 1, listed on the single child entry.
            Assert.Equal(new[] { 1 }, child.Revisions);
        }

        [Fact]
        public void IsFileExists_And_IsOverWrite_CompareServerCopy()
        {
            ClientInfo alice = Login("alice");
            Upload(alice, "a.txt", "one");
            string checksum = Download(alice, "a.txt", "0").CheckSum;

            Assert.True(Service.IsFileExists("a.txt", Folder).IsSuccess);
            Assert.False(Service.IsFileExists("b.txt", Folder).IsSuccess);
            // IsOverWrite is true only when the server holds the file and its checksum differs
            // from the one given. A missing file gives false.
            Assert.False(Service.IsOverWrite("a.txt", Folder, alice, checksum));
            Assert.True(Service.IsOverWrite("a.txt", Folder, alice, "other"));
            Assert.False(Service.IsOverWrite("b.txt", Folder, alice, "other"));
        }

        [Fact]
        public void DeleteFile_RemovesRevisionOrFile()
        {
            ClientInfo alice = Login("alice");
            Upload(alice, "a.txt", "one");
            Upload(alice, "a.txt", "two");

            // Deleting revision 1 leaves the current copy in place; deleting revision 0 removes
            // the file itself.
            Assert.True(Service.DeleteFile(new DownloadRequest { FileName = "a.txt", FolderPath = Folder, FileId = "1", Client = alice }).IsSuccess);
            Assert.False(Download(alice, "a.txt", "1").IsSuccess);
            Assert.True(Download(alice, "a.txt", "0").IsSuccess);
            Assert.True(Service.DeleteFile(new DownloadRequest { FileName = "a.txt", FolderPath = Folder, FileId = "0", Client = alice }).IsSuccess);
            Assert.False(Service.IsFileExists("a.txt", Folder).IsSuccess);
        }

        [Fact]
        public void PasswordProtectedFile_ComparesOnlyWithRightPassword()
        {
            ClientInfo alice = Login("alice");
            // The first line is the password marker followed by the password. Compare needs that
            // password and returns only the lines after the first line. A file without the marker
            // is compared with a null password.
            Upload(alice, "p.txt", CmsResources.RMS_PasswordLine + "secret\nline 1\nline 2");
            Upload(alice, "plain.txt", "line 1");

            Assert.True(Service.HasPassword("p.txt", Folder));
            Assert.False(Service.HasPassword("plain.txt", Folder));
            Assert.Equal(new[] { "line 1", "line 2" }, Service.Compare("p.txt", Folder, "secret", alice).Value);
            Assert.Equal(CmsResources.RMS_WrongPassword, Service.Compare("p.txt", Folder, "guess", alice).ResultMessage);
            Assert.Equal(new[] { "line 1" }, Service.Compare("plain.txt", Folder, null, alice).Value);
        }

        [Fact]
        public void FileInfos_OfListedPathsAndRunSuite()
        {
            ClientInfo alice = Login("alice");
            Upload(alice, "t1.txt", "test");
            Upload(alice, "suite.txt", "Projects/Tests/t1.txt\r\nProjects/Tests/missing.txt\r\n");

            // Backslash paths are accepted and a missing path is dropped. A folder path gives an
            // entry named after its last segment, with IsFolder set.
            List<RMSFileInfo> listed = Service.GetCollectionOfFileInfo(new List<string> { "Projects\\Tests\\t1.txt", "Projects/Tests/missing.txt", "Projects/Tests" }, alice).Value;
            // The suite file lists one path per CRLF-ended line. Only the existing file comes
            // back, split into its folder path and file name.
            List<RMSFileInfo> suite = Service.GetRunSuiteTestFiles("suite.txt", Folder, alice).Value;

            Assert.Equal(new[] { "t1.txt", "Tests" }, listed.Select(f => f.FileName));
            Assert.True(listed[1].IsFolder);
            Assert.Equal("Projects/Tests", suite.Single().FolderPath);
            Assert.Equal("t1.txt", suite.Single().FileName);
        }

        [Fact]
        public void Refusals_NoLoginNoPermissionMissingFile()
        {
            ClientInfo alice = Login("alice");
            Upload(alice, "a.txt", "one");
            ClientInfo stranger = NewClient("alice");
            stranger.Token = "wrong";

            // A wrong token is refused on upload and on listing. Bob can read this folder but is
            // refused the upload.
            Assert.Equal(CmsResources.service_Invalidtoken, Upload(stranger, "a.txt", "x").Message);
            Assert.Equal(CmsResources.service_Invalidtoken, Service.GetRootDirectoryList(stranger).ResultMessage);
            Assert.Equal(CmsResources.service_NoPermission, Upload(Login("bob"), "a.txt", "x").Message);
            Assert.Equal(CmsResources.service_NoPermission, Service.GetUnionofFolderPermissionsWithChildDetails(alice, "Other").ResultMessage);
            // A missing file, a revision that was never kept, and deleting an unknown revision all
            // give the file-not-found message.
            Assert.Equal(CmsResources.RMS_FileNotFound, Download(alice, "b.txt", "0").Message);
            Assert.Equal(CmsResources.RMS_FileNotFound, Download(alice, "a.txt", "1").Message);
            Assert.Equal(CmsResources.RMS_FileNotFound, Service.DeleteFile(new DownloadRequest { FileName = "a.txt", FolderPath = Folder, FileId = "3", Client = alice }).Message);
        }
    }
}
