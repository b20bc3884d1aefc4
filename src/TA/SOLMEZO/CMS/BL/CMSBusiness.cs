/*
 * Keeps registered clients, groups and config sections in XML files of the settings folder. Each
 * call reads the whole list from disk and, after a change, writes the whole list back.
 * Registration issues a token. A login by token, or an auto login by user, machine and application
 * path, puts the client into LoginCache. The permission queries succeed only for a client found
 * there with the same token. Groups link member user names to folder rights, and a client's rights
 * are OR-combined across all its groups. Expected failures come back as Result objects carrying a
 * message from CmsResources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TA.SOLMEZO.CMS.BL.CacheMgmt;
using TA.SOLMEZO.CMS.BL.DataAccessLayers;
using TA.SOLMEZO.CMS.BL.DataContract;
using TA.SOLMEZO.Common;

namespace TA.SOLMEZO.CMS.BL
{
    /// <summary>
    /// Registered clients, their login and application path, groups, folder permissions and config settings.
    /// </summary>
    public class CMSBusiness
    {
        /// <summary>
        /// Full path of the clients XML file. It is recomputed on each access, and
        /// GetSettingFilePath creates the settings folder when it is missing.
        /// </summary>
        private static string ClientsFile
        {
            get { return Routines.GetSettingFilePath() + CmsResources.CMSClientsFilePath; }
        }

        private static string GroupsFile
        {
            get { return Routines.GetSettingFilePath() + CmsResources.CMSGroupsFilePath; }
        }

        #region Clients

        /// <summary>
        /// Rejects a null client, an empty user name, and a user name already registered in any
        /// letter case. Otherwise it gives the client a fresh token, appends it and rewrites the
        /// whole file. The caller's own object is stored and returned with Token set, so that token
        /// is the one later logins need.
        /// </summary>
        public Result<ClientInfo> RegisterClient(ClientInfo client)
        {
            if (client == null || string.IsNullOrEmpty(client.UserName))
                return Fail<ClientInfo>(CmsResources.service_UserNameRequired);
            List<ClientInfo> clients = CMSDataAccess.Read<ClientInfo>(ClientsFile);
            if (FindClient(clients, client.UserName) != null)
                return Fail<ClientInfo>(CmsResources.service_AlreadyRegistered);
            // The "N" format gives 32 hex digits without hyphens.
            client.Token = Guid.NewGuid().ToString("N");
            clients.Add(client);
            CMSDataAccess.Write(ClientsFile, clients);
            return Success(client);
        }

        /// <summary>
        /// A stored application path must match; an empty one takes the path the client comes with.
        /// </summary>
        public Result<ClientInfo> ClientLogin(ClientInfo client)
        {
            List<ClientInfo> clients = CMSDataAccess.Read<ClientInfo>(ClientsFile);
            // Both the user name and the exact token must match a registered entry. The entry
            // found is an object inside the list just read, so editing it and writing that list
            // persists the change.
            ClientInfo registered = FindRegistered(clients, client);
            if (registered == null)
                return Fail<ClientInfo>(CmsResources.service_Invalidtoken);
            // The first login after registration or a reset binds the path the client brings.
            // Later logins must bring the same path, compared without case.
            if (string.IsNullOrEmpty(registered.ApplicationPath))
            {
                registered.ApplicationPath = client.ApplicationPath;
                CMSDataAccess.Write(ClientsFile, clients);
            }
            else if (!string.Equals(registered.ApplicationPath, client.ApplicationPath, StringComparison.OrdinalIgnoreCase))
                return Fail<ClientInfo>(CmsResources.service_ApplicationPathChanged);
            // Only after this does IsLoggedIn accept the client, so permission and repository
            // calls need a login first. A later login of the same user name replaces the cached
            // entry.
            LoginCache.Add(registered);
            return Success(registered);
        }

        /// <summary>
        /// Clearing the path lets the next ClientLogin bind whatever path the client then brings.
        /// </summary>
        public Result<ClientInfo> ResetApplicationPath(ClientInfo client)
        {
            return SetApplicationPath(client, string.Empty);
        }

        public Result<ClientInfo> UpdateApplicationPath(ClientInfo client)
        {
            // The new path comes from the same object that carries the user name and token.
            return SetApplicationPath(client, client.ApplicationPath);
        }

        /// <summary>
        /// Login without token: user, machine and application path must match a registered client.
        /// </summary>
        public Result<ClientInfo> CheckforAutoLogin(ClientInfo client)
        {
            // The null check sits inside the predicate, so a null client matches nothing and fails
            // as unknown. No token is compared on this path.
            ClientInfo registered = CMSDataAccess.Read<ClientInfo>(ClientsFile).Find(c => client != null
                && string.Equals(c.UserName, client.UserName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(c.MachineName, client.MachineName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(c.ApplicationPath, client.ApplicationPath, StringComparison.OrdinalIgnoreCase));
            if (registered == null)
                return Fail<ClientInfo>(CmsResources.service_UnknownClient);
            LoginCache.Add(registered);
            return Success(registered);
        }

        public Result<List<ClientInfo>> GetAllClients()
        {
            return Success(CMSDataAccess.Read<ClientInfo>(ClientsFile));
        }

        public Result<List<ClientInfo>> GetAllClientsNotInAnyGroup()
        {
            List<GroupInfo> groups = CMSDataAccess.Read<GroupInfo>(GroupsFile);
            // A client counts as grouped when any group lists its user name, compared without
            // case. The groups file is read once for the whole filter.
            return Success(CMSDataAccess.Read<ClientInfo>(ClientsFile).FindAll(c => !groups.Any(g => IsMember(g, c.UserName))));
        }

        public Result<ClientInfo> GetSpecificClient(string userName)
        {
            ClientInfo client = FindClient(CMSDataAccess.Read<ClientInfo>(ClientsFile), userName);
            // The lookup ignores case. An unknown name fails with service_UnknownClient.
            return client == null ? Fail<ClientInfo>(CmsResources.service_UnknownClient) : Success(client);
        }

        /// <summary>
        /// Appends one line (time, user, machine, operation, success, message) to the transactions log.
        /// </summary>
        public void AddClientDetToCMSTransaction(ClientInfo client, Result result, string operation)
        {
            // Fields are tab-separated. A null client leaves the user and machine fields empty,
            // but result must not be null.
            CMSDataAccess.AppendLine(Routines.GetSettingFilePath() + CmsResources.CMSTransactionsFilePath,
                string.Join("\t", DateTime.Now.ToString("u"), client == null ? null : client.UserName, client == null ? null : client.MachineName, operation, result.IsSuccess, result.ResultMessage));
        }

        #endregion Clients

        #region Groups and permissions

        public Result<List<GroupInfo>> GetAllGroups()
        {
            return Success(CMSDataAccess.Read<GroupInfo>(GroupsFile));
        }

        public Result<List<ClientInfo>> GetAllGroupMembers(string groupName)
        {
            // Group names compare without case, and when several match, the first in the file
            // wins.
            GroupInfo group = CMSDataAccess.Read<GroupInfo>(GroupsFile).Find(g => string.Equals(g.GroupName, groupName, StringComparison.OrdinalIgnoreCase));
            if (group == null)
                return Fail<List<ClientInfo>>(CmsResources.service_UnknownGroup);
            // A member name with no registered client is left out of the result.
            return Success(CMSDataAccess.Read<ClientInfo>(ClientsFile).FindAll(c => IsMember(group, c.UserName)));
        }

        /// <summary>
        /// The union of the folder permissions of the logged-in client's groups, one entry a folder.
        /// </summary>
        public Result<Permissions> GetPermissions(ClientInfo client)
        {
            // The token must match the cached login, not merely the registered entry.
            if (!LoginCache.IsLoggedIn(client))
                return Fail<Permissions>(CmsResources.service_Invalidtoken);
            List<FolderInfo> folders = new List<FolderInfo>();
            foreach (FolderInfo folder in GroupFolders(client.UserName))
            {
                // Paths are compared after normalizing, so "a\b", "/a/b/" and "a/b" merge into one
                // entry, which keeps the first spelling seen.
                FolderInfo union = folders.Find(f => NormalizePath(f.FolderPath).Equals(NormalizePath(folder.FolderPath), StringComparison.OrdinalIgnoreCase));
                if (union == null)
                    folders.Add(union = new FolderInfo { FolderPath = folder.FolderPath });
                // Rights only ever turn on, so one group granting read is enough even when another
                // group naming the same folder does not.
                Unite(union, folder);
            }
            return Success(new Permissions { Folders = folders });
        }

        /// <summary>
        /// The union of the rights that the client's groups give on the nearest folder at or above folderPath that they name.
        /// </summary>
        public Result<FolderInfo> GetSpecificFolderPermissions(ClientInfo client, string folderPath)
        {
            if (!LoginCache.IsLoggedIn(client))
                return Fail<FolderInfo>(CmsResources.service_Invalidtoken);
            List<FolderInfo> named = GroupFolders(client.UserName);
            // The result carries the requested path as given, not the path of the folder whose
            // rights it copied. When nothing matches all the way up to the root, all three rights
            // stay false.
            FolderInfo union = new FolderInfo { FolderPath = folderPath };
            // Walks up from the normalized path until it reaches a level that some group names.
            // Example: groups naming "a" (read) and "a/b/c" (write). A request for "a/b" finds
            // nothing at "a/b", then finds "a", and returns read only. "a/b/c/d" returns write
            // only, because the nearer entry hides "a".
            for (string path = NormalizePath(folderPath); ; path = ParentPath(path))
            {
                List<FolderInfo> nearest = named.FindAll(f => NormalizePath(f.FolderPath).Equals(path, StringComparison.OrdinalIgnoreCase));
                nearest.ForEach(f => Unite(union, f));
                // An empty path is the root, whose parent is itself, so this check is what ends
                // the loop.
                if (nearest.Count > 0 || path.Length == 0)
                    return Success(union);
            }
        }

        #endregion Groups and permissions

        #region Config settings

        /// <summary>
        /// The value of the named section of the config file, or an empty string when there is none.
        /// </summary>
        public string GetConfigSetting(string configFilePath, string name)
        {
            // Names match exactly, with case, and the first section of that name is used. A
            // missing file reads as an empty list.
            ConfigSection section = CMSDataAccess.Read<ConfigSection>(configFilePath).Find(s => s.Name == name);
            return section == null || section.Value == null ? string.Empty : section.Value;
        }

        public void SetConfigSetting(string configFilePath, ConfigSection newConfigSection)
        {
            List<ConfigSection> sections = CMSDataAccess.Read<ConfigSection>(configFilePath);
            // Removes every section with the same name, so duplicates collapse into one, and that
            // one moves to the end of the file.
            sections.RemoveAll(s => s.Name == newConfigSection.Name);
            sections.Add(newConfigSection);
            CMSDataAccess.Write(configFilePath, sections);
        }

        #endregion Config settings

        #region Helpers

        /// <summary>
        /// A repository path with '/' separators and no leading or trailing separator; the root is "".
        /// </summary>
        internal static string NormalizePath(string path)
        {
            // Example: "\a\b\" becomes "a/b", and null becomes "". Only the ends are trimmed, so a
            // doubled separator inside the path stays.
            return (path ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// The folder that holds a normalized path; the root's parent is the root.
        /// </summary>
        internal static string ParentPath(string path)
        {
            // Example: "a/b/c" gives "a/b". For "a", LastIndexOf returns -1, which is clamped to
            // 0, giving "". "" gives "". The input must already be normalized and not null.
            return path.Substring(0, Math.Max(path.LastIndexOf('/'), 0));
        }

        internal static Result<T> Fail<T>(string message)
        {
            // Value stays default(T).
            return new Result<T> { IsSuccess = false, ResultMessage = message };
        }

        internal static Result<T> Success<T>(T value)
        {
            return new Result<T> { IsSuccess = true, Value = value };
        }

        private static ClientInfo FindClient(List<ClientInfo> clients, string userName)
        {
            // User names compare without case, and the first match wins.
            return clients.Find(c => string.Equals(c.UserName, userName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The registered client with the given user name and token, or null.
        /// </summary>
        private static ClientInfo FindRegistered(List<ClientInfo> clients, ClientInfo client)
        {
            ClientInfo registered = client == null ? null : FindClient(clients, client.UserName);
            // The token is compared with ==, exactly and with case.
            return registered != null && registered.Token == client.Token ? registered : null;
        }

        /// <summary>
        /// Requires the user name and token to match a registered client. It then stores the given
        /// path whatever it holds, including the empty string.
        /// </summary>
        private Result<ClientInfo> SetApplicationPath(ClientInfo client, string applicationPath)
        {
            List<ClientInfo> clients = CMSDataAccess.Read<ClientInfo>(ClientsFile);
            ClientInfo registered = FindRegistered(clients, client);
            if (registered == null)
                return Fail<ClientInfo>(CmsResources.service_Invalidtoken);
            registered.ApplicationPath = applicationPath;
            CMSDataAccess.Write(ClientsFile, clients);
            return Success(registered);
        }

        private static bool IsMember(GroupInfo group, string userName)
        {
            // Member names compare without case.
            return group.Members.Contains(userName, StringComparer.OrdinalIgnoreCase);
        }

        private static List<FolderInfo> GroupFolders(string userName)
        {
            // Reads the groups file afresh and flattens the folders of every group the user
            // belongs to, duplicates included. Callers do the merging.
            return CMSDataAccess.Read<GroupInfo>(GroupsFile).Where(g => IsMember(g, userName)).SelectMany(g => g.Folders).ToList();
        }

        /// <summary>
        /// OR-combines the three rights into union; the path of folder is ignored.
        /// </summary>
        private static void Unite(FolderInfo union, FolderInfo folder)
        {
            union.CanRead |= folder.CanRead;
            union.CanWrite |= folder.CanWrite;
            union.CanDelete |= folder.CanDelete;
        }

        #endregion Helpers
    }
}
