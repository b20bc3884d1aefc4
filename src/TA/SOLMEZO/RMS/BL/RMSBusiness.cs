/*
 * Serves the file repository under the settings folder and checks each operation against the
 * client's nearest folder rights from CMSBusiness, which need a cached login. An upload first
 * moves the current file and its metadata into the revisions tree under the next number, then
 * writes the new content, so revision 0 names the live file. Path helpers map repository paths to
 * local paths under Repository or Revisions. File infos combine the existing entry, its stored
 * metadata and its revision list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using TA.SOLMEZO.CMS.BL;
using TA.SOLMEZO.CMS.BL.CacheMgmt;
using TA.SOLMEZO.CMS.BL.DataContract;
using TA.SOLMEZO.Common;

namespace TA.SOLMEZO.RMS.BL
{
    /// <summary>
    /// The file repository: Settings/Repository holds the current files. Settings/Revisions/FOLDER/FILE/ holds
    /// revision N of a file as N, and the checksum and GMT create, update and backup times of revision N
    /// (0 is the current file) as N.meta, one a line.
    /// </summary>
    public class RMSBusiness
    {
        /// <summary>
        /// All permission checks go through this instance. CMSBusiness has no instance fields, so
        /// the state lives in LoginCache and the files.
        /// </summary>
        private readonly CMSBusiness cmsBusiness = new CMSBusiness();

        private static string RepositoryPath
        {
            get { return Routines.GetSettingFilePath() + CmsResources.RMSRepositoryFolder; }
        }

        public void InitializeCore()
        {
            // Creating the folder up front lets GetRootDirectoryList enumerate it on a fresh
            // install.
            Directory.CreateDirectory(RepositoryPath);
        }

        #region Folders

        public Result<FolderSequence> GetRootDirectoryList(ClientInfo client)
        {
            if (!LoginCache.IsLoggedIn(client))
                return CMSBusiness.Fail<FolderSequence>(CmsResources.service_Invalidtoken);
            // Lists only top-level folders, sorted by name. A folder is kept when the client's
            // nearest rights for it grant read, so a right given at the root reaches every folder
            // that has no entry of its own.
            List<string> folders = Directory.GetDirectories(RepositoryPath).Select(Path.GetFileName)
                .Where(f => cmsBusiness.GetSpecificFolderPermissions(client, f).Value.CanRead).OrderBy(f => f).ToList();
            return CMSBusiness.Success(new FolderSequence { FolderNames = folders });
        }

        public Result<FolderDetail> GetUnionofFolderPermissionsWithChildDetails(ClientInfo client, string folderPath)
        {
            // Read is checked on the folder itself, and the returned detail pairs the merged
            // rights with the folder's entries.
            Result<FolderInfo> permission = CheckPermission(client, folderPath, f => f.CanRead);
            return permission.IsSuccess ? CMSBusiness.Success(GetFolderDetail(permission.Value, folderPath)) : CMSBusiness.Fail<FolderDetail>(permission.ResultMessage);
        }

        #endregion Folders

        #region Files

        /// <summary>
        /// Writes the stream into the folder; an existing file is kept first as its next revision.
        /// </summary>
        public Result<FolderDetail> UploadFile(string fileName, string folderPath, Stream stream, ClientInfo client, string gmtFileCreateDateTime, string gmtFileUpdateDateTime, string backupFileTime)
        {
            Result<FolderInfo> permission = CheckPermission(client, folderPath, f => f.CanWrite);
            if (!permission.IsSuccess)
                return CMSBusiness.Fail<FolderDetail>(permission.ResultMessage);
            string path = GetRepositoryPath(folderPath, fileName);
            // Creates both the target folder and its revisions folder, so uploading into a new
            // folder path makes that folder.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Directory.CreateDirectory(GetRevisionsPath(folderPath, fileName));
            if (File.Exists(path))
            {
                // The next number is one past the highest stored revision. With revisions 1 and 3
                // stored, the old file becomes 4; with none, it becomes 1.
                int revision = GetRevisions(folderPath, fileName).DefaultIfEmpty(0).Last() + 1;
                File.Move(path, GetContentPath(folderPath, fileName, revision));
                // The old metadata moves to the same number as its content, so N.meta keeps
                // describing revision N.
                if (File.Exists(GetMetaPath(folderPath, fileName, 0)))
                    File.Move(GetMetaPath(folderPath, fileName, 0), GetMetaPath(folderPath, fileName, revision));
            }
            // File.Create truncates the target, and the stream is copied from its current position
            // to its end.
            using (FileStream file = File.Create(path))
                stream.CopyTo(file);
            // The checksum is computed from the file just written. The three times are stored as
            // the client gave them.
            File.WriteAllLines(GetMetaPath(folderPath, fileName, 0), new[] { ComputeChecksum(path), gmtFileCreateDateTime, gmtFileUpdateDateTime, backupFileTime });
            return CMSBusiness.Success(GetFolderDetail(permission.Value, folderPath));
        }

        /// <summary>
        /// Revision 0 is the current file, N its revision N.
        /// </summary>
        public Result<Stream> Download(string fileName, string folderPath, int revision, ClientInfo client, ref string checksum, ref string gmtFileCreateDateTime, ref string gmtFileUpdateDateTime)
        {
            Result<FolderInfo> permission = CheckPermission(client, folderPath, f => f.CanRead);
            if (!permission.IsSuccess)
                return CMSBusiness.Fail<Stream>(permission.ResultMessage);
            string path = GetContentPath(folderPath, fileName, revision);
            if (!File.Exists(path))
                return CMSBusiness.Fail<Stream>(CmsResources.RMS_FileNotFound);
            // Without a meta file the three out values become null. The returned stream is open
            // and belongs to the caller, who must dispose it.
            string[] meta = ReadMeta(folderPath, fileName, revision);
            checksum = meta[0];
            gmtFileCreateDateTime = meta[1];
            gmtFileUpdateDateTime = meta[2];
            return CMSBusiness.Success<Stream>(File.OpenRead(path));
        }

        public Result IsFileExists(string fileName, string folderPath)
        {
            // A folder with that name also counts as existing.
            bool exists = GetFileInfo(folderPath, fileName) != null;
            return new Result { IsSuccess = exists, ResultMessage = exists ? null : CmsResources.RMS_FileNotFound };
        }

        /// <summary>
        /// True when the server copy exists and its checksum differs from the client's.
        /// </summary>
        public bool IsOverWirte(string fileName, string folderPath, ClientInfo client, string clientChecksum)
        {
            if (!CheckPermission(client, folderPath, f => f.CanRead).IsSuccess)
                return false;
            RMSFileInfo info = GetFileInfo(folderPath, fileName);
            // Folders and missing files never count as overwrites. Checksums compare without case,
            // matching the uppercase hex stored at upload.
            return info != null && !info.IsFolder && !string.Equals(info.CheckSum, clientChecksum, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Revision 0 removes the file or folder with its revisions, N removes revision N.
        /// </summary>
        public Result DeleteFile(string fileName, string folderPath, ClientInfo client, int revision)
        {
            Result<FolderInfo> permission = CheckPermission(client, folderPath, f => f.CanDelete);
            if (!permission.IsSuccess)
                return permission;
            // For revision 0 the path is the live entry, which may be a file or a folder. A folder
            // is removed recursively, and only for revision 0.
            string path = GetContentPath(folderPath, fileName, revision);
            if (File.Exists(path))
                File.Delete(path);
            else if (revision == 0 && Directory.Exists(path))
                Directory.Delete(path, true);
            else
                return new Result { IsSuccess = false, ResultMessage = CmsResources.RMS_FileNotFound };
            // Revision 0 also takes the name's whole revisions folder, 0.meta included. For N,
            // only N.meta goes and the other numbers stay, so gaps can appear; an upload reuses N
            // only when N was the highest.
            if (revision != 0)
                File.Delete(GetMetaPath(folderPath, fileName, revision));
            else if (Directory.Exists(GetRevisionsPath(folderPath, fileName)))
                Directory.Delete(GetRevisionsPath(folderPath, fileName), true);
            return new Result { IsSuccess = true };
        }

        /// <summary>
        /// A file is password protected when its first line is a password line.
        /// </summary>
        public bool HasPassword(string fileName, string folderPath)
        {
            string path = GetRepositoryPath(folderPath, fileName);
            // Reads just the first line. An empty file gives null, which counts as unprotected.
            return File.Exists(path) && IsPasswordLine(File.ReadLines(path).FirstOrDefault());
        }

        /// <summary>
        /// The file's lines; a protected file gives its lines after its password line, and only for the right password.
        /// </summary>
        public Result<string[]> Compare(string fileName, string folderPath, string password, ClientInfo client)
        {
            Result<FolderInfo> permission = CheckPermission(client, folderPath, f => f.CanRead);
            if (!permission.IsSuccess)
                return CMSBusiness.Fail<string[]>(permission.ResultMessage);
            string path = GetRepositoryPath(folderPath, fileName);
            if (!File.Exists(path))
                return CMSBusiness.Fail<string[]>(CmsResources.RMS_FileNotFound);
            string[] lines = File.ReadAllLines(path);
            if (!IsPasswordLine(lines.FirstOrDefault()))
                return CMSBusiness.Success(lines);
            // The first line must equal the prefix plus the password exactly, with case. The
            // password line itself is never returned.
            if (lines[0] != CmsResources.RMS_PasswordLine + password)
                return CMSBusiness.Fail<string[]>(CmsResources.RMS_WrongPassword);
            return CMSBusiness.Success(lines.Skip(1).ToArray());
        }

        /// <summary>
        /// The infos of the listed repository paths that exist.
        /// </summary>
        public Result<List<RMSFileInfo>> GetRMSFileInfo(List<string> rmsFilePaths, ClientInfo client)
        {
            List<RMSFileInfo> infos = new List<RMSFileInfo>();
            foreach (string rmsFilePath in rmsFilePaths)
            {
                // Each path is split into its folder and its last segment, and a path without '/'
                // lies at the root. Example: "a/b/t.xml" gives folder "a/b" and name "t.xml".
                string path = CMSBusiness.NormalizePath(rmsFilePath);
                string folderPath = CMSBusiness.ParentPath(path);
                Result<FolderInfo> permission = CheckPermission(client, folderPath, f => f.CanRead);
                // One folder without read fails the whole call and discards the infos already
                // gathered. Paths that do not exist are skipped.
                if (!permission.IsSuccess)
                    return CMSBusiness.Fail<List<RMSFileInfo>>(permission.ResultMessage);
                RMSFileInfo info = GetFileInfo(folderPath, path.Substring(path.LastIndexOf('/') + 1));
                if (info != null)
                    infos.Add(info);
            }
            return CMSBusiness.Success(infos);
        }

        /// <summary>
        /// A run suite file lists one repository path of a test file a line; gives the infos of those test files.
        /// </summary>
        public Result<List<RMSFileInfo>> GetRunSuiteTestFiles(string fileName, string filePath, ClientInfo client)
        {
            Result<FolderInfo> permission = CheckPermission(client, filePath, f => f.CanRead);
            if (!permission.IsSuccess)
                return CMSBusiness.Fail<List<RMSFileInfo>>(permission.ResultMessage);
            string path = GetRepositoryPath(filePath, fileName);
            if (!File.Exists(path))
                return CMSBusiness.Fail<List<RMSFileInfo>>(CmsResources.RMS_FileNotFound);
            // Lines are trimmed and blank ones dropped, and each listed path is then checked for
            // read on its own folder.
            return GetRMSFileInfo(File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToList(), client);
        }

        #endregion Files

        #region Helpers

        /// <summary>
        /// The client's union permission on the folder; fails unless the client is logged in and has the right.
        /// </summary>
        private Result<FolderInfo> CheckPermission(ClientInfo client, string folderPath, Func<FolderInfo, bool> right)
        {
            Result<FolderInfo> permission = cmsBusiness.GetSpecificFolderPermissions(client, folderPath);
            // A failed lookup passes through with its own message. Only a lookup that succeeded
            // but lacks the right becomes service_NoPermission.
            return !permission.IsSuccess || right(permission.Value) ? permission : CMSBusiness.Fail<FolderInfo>(CmsResources.service_NoPermission);
        }

        private static bool IsPasswordLine(string line)
        {
            return (line ?? string.Empty).StartsWith(CmsResources.RMS_PasswordLine);
        }

        private static string ToLocalPath(string folderPath)
        {
            // Converts to the platform's separator, so "a/b" becomes "a\b" on Windows.
            return CMSBusiness.NormalizePath(folderPath).Replace('/', Path.DirectorySeparatorChar);
        }

        private static string GetRepositoryPath(string folderPath, string fileName)
        {
            // A null name yields the folder itself, which is how GetFolderDetail lists a folder.
            return Path.Combine(RepositoryPath, ToLocalPath(folderPath), fileName ?? string.Empty);
        }

        private static string GetRevisionsPath(string folderPath, string fileName)
        {
            return Path.Combine(Routines.GetSettingFilePath() + CmsResources.RMSRevisionsFolder, ToLocalPath(folderPath), fileName ?? string.Empty);
        }

        private static string GetContentPath(string folderPath, string fileName, int revision)
        {
            // Revision 0 is the live file, and N is the file named N in the revisions folder.
            return revision == 0 ? GetRepositoryPath(folderPath, fileName) : Path.Combine(GetRevisionsPath(folderPath, fileName), revision.ToString());
        }

        private static string GetMetaPath(string folderPath, string fileName, int revision)
        {
            // 0.meta describes the live file even though it sits in the revisions tree.
            return Path.Combine(GetRevisionsPath(folderPath, fileName), revision + ".meta");
        }

        /// <summary>
        /// Checksum, GMT create time, GMT update time and backup time; nulls when nothing is stored.
        /// </summary>
        private static string[] ReadMeta(string folderPath, string fileName, int revision)
        {
            string path = GetMetaPath(folderPath, fileName, revision);
            // The empty array has four null slots, so callers reading indexes 0 to 2 get null
            // instead of an exception.
            return File.Exists(path) ? File.ReadAllLines(path) : new string[4];
        }

        private static List<int> GetRevisions(string folderPath, string fileName)
        {
            string path = GetRevisionsPath(folderPath, fileName);
            // Only names made entirely of digits count, which excludes the .meta files. They are
            // sorted numerically, so Last gives the highest.
            return !Directory.Exists(path) ? new List<int>() : Directory.GetFiles(path).Select(Path.GetFileName)
                .Where(f => f.All(char.IsDigit)).Select(int.Parse).OrderBy(r => r).ToList();
        }

        private static RMSFileInfo GetFileInfo(string folderPath, string fileName)
        {
            string path = GetRepositoryPath(folderPath, fileName);
            // Folders get infos too. They have no meta file, so their checksum and times are null.
            if (!File.Exists(path) && !Directory.Exists(path))
                return null;
            string[] meta = ReadMeta(folderPath, fileName, 0);
            return new RMSFileInfo
            {
                FileName = fileName,
                FolderPath = CMSBusiness.NormalizePath(folderPath),
                IsFolder = Directory.Exists(path),
                CheckSum = meta[0],
                GmtFileCreateDateTime = meta[1],
                GmtFileUpdateDateTime = meta[2],
                Revisions = GetRevisions(folderPath, fileName)
            };
        }

        private static FolderDetail GetFolderDetail(FolderInfo folder, string folderPath)
        {
            string path = GetRepositoryPath(folderPath, null);
            // Lists every file and subfolder, sorted by name, each with its info. A missing folder
            // gives an empty list.
            List<RMSFileInfo> children = !Directory.Exists(path) ? new List<RMSFileInfo>() : Directory.GetFileSystemEntries(path)
                .Select(Path.GetFileName).OrderBy(f => f).Select(f => GetFileInfo(folderPath, f)).ToList();
            return new FolderDetail { Folder = folder, Children = children };
        }

        private static string ComputeChecksum(string path)
        {
            // MD5 of the content as 32 uppercase hex digits without hyphens.
            using (MD5 md5 = MD5.Create())
            using (FileStream file = File.OpenRead(path))
                return BitConverter.ToString(md5.ComputeHash(file)).Replace("-", string.Empty);
        }

        #endregion Helpers
    }
}
