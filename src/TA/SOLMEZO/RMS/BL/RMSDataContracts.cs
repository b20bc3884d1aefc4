/*
 * Serializable contracts for repository listings sent between the service and its clients: a file
 * or folder entry with checksum, times and kept revisions, an ordered list of folder names, and a
 * folder's permissions paired with its child entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TA.SOLMEZO.CMS.BL.DataContract;

namespace TA.SOLMEZO.RMS.BL
{
    [DataContract]
    public class RMSFileInfo
    {
        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FolderPath { get; set; }

        [DataMember]
        public bool IsFolder { get; set; }

        [DataMember]
        public string CheckSum { get; set; }

        /// <summary>
        /// Held as plain strings, so free text such as "updated two" passes through unchanged, as
        /// the repository tests show.
        /// </summary>
        [DataMember]
        public string GmtFileCreateDateTime { get; set; }

        [DataMember]
        public string GmtFileUpdateDateTime { get; set; }

        /// <summary>
        /// The numbers of the kept revisions, oldest first.
        /// </summary>
        [DataMember]
        public List<int> Revisions { get; set; }
    }

    [DataContract]
    public class FolderSequence
    {
        [DataMember]
        public List<string> FolderNames { get; set; }
    }

    [DataContract]
    public class FolderDetail
    {
        [DataMember]
        public FolderInfo Folder { get; set; }

        [DataMember]
        public List<RMSFileInfo> Children { get; set; }
    }
}
