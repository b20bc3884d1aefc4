/*
 * Defines the data contracts passed between the service and its clients and stored as XML. They
 * cover clients with their token and paths, groups that link member user names to folder rights,
 * the merged permissions, and named config sections.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TA.SOLMEZO.CMS.BL.DataContract
{
    [DataContract]
    public class ClientInfo
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Set by RegisterClient. Logins and every permission check compare it exactly.
        /// </summary>
        [DataMember]
        public string Token { get; set; }
    }

    [DataContract]
    public class GroupInfo
    {
        [DataMember]
        public string GroupName { get; set; }

        /// <summary>
        /// The user names of the group's clients.
        /// </summary>
        [DataMember]
        public List<string> Members { get; set; } = new List<string>();

        /// <summary>
        /// Several entries may name the same folder with different separators; the permission code
        /// normalizes and merges them.
        /// </summary>
        [DataMember]
        public List<FolderInfo> Folders { get; set; } = new List<FolderInfo>();
    }

    [DataContract]
    public class FolderInfo
    {
        [DataMember]
        public string FolderPath { get; set; }

        [DataMember]
        public bool CanRead { get; set; }

        [DataMember]
        public bool CanWrite { get; set; }

        [DataMember]
        public bool CanDelete { get; set; }
    }

    [DataContract]
    public class Permissions
    {
        [DataMember]
        public List<FolderInfo> Folders { get; set; }
    }

    [DataContract]
    public class ConfigSection
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
