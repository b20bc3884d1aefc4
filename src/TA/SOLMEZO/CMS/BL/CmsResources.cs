/*
 * Holds the constant strings the services share: file and folder names under the settings folder,
 * names of operations and config settings, and the messages placed into failed Result objects.
 */
namespace TA.SOLMEZO.CMS.BL
{
    /// <summary>
    /// The resource strings of the service.
    /// </summary>
    public static class CmsResources
    {
        public const string AssemblyList_RegisterClient = "RegisterClient";
        public const string AssemblyList_ClientLogin = "ClientLogin";
        public const string AssemblyList_AutoLogin = "AutoLogin";
        public const string CMSConfigFilePath = "CMSConfig.xml";
        /// <summary>
        /// The XML and log file names are appended to GetSettingFilePath, which ends with a
        /// separator.
        /// </summary>
        public const string CMSClientsFilePath = "Clients.xml";
        public const string CMSGroupsFilePath = "Groups.xml";
        public const string CMSTransactionsFilePath = "CMSTransactions.log";
        public const string ConfigSetting_EnterPrisePort = "EnterprisePort";
        public const string ConfigSettingValue_EnterPrisePort = "8080";
        public const string ConfigSetting_Enterprise_ServerDateTime = "EnterpriseServerDateTime";
        public const string FolderSequence_NoChild = "NoChild";
        /// <summary>
        /// Returned when the user name and token match no registered client or no cached login.
        /// </summary>
        public const string service_Invalidtoken = "Invalid user name or token";
        public const string service_NoPermission = "No permission on this folder";
        public const string service_UserNameRequired = "A user name is required";
        public const string service_AlreadyRegistered = "This user name is already registered";
        public const string service_ApplicationPathChanged = "The application path has changed: reset it before logging in";
        public const string service_UnknownClient = "No such client";
        public const string service_UnknownGroup = "No such group";
        /// <summary>
        /// Live files sit under this folder and their revisions and metadata under the next one,
        /// both inside the settings folder.
        /// </summary>
        public const string RMSRepositoryFolder = "Repository";
        public const string RMSRevisionsFolder = "Revisions";
        public const string RMS_FileNotFound = "No such file or revision";
        public const string RMS_WrongPassword = "Wrong password";
        /// <summary>
        /// Prefix of a file's first line that marks the file as password protected. The rest of
        /// that line is the password, compared exactly by RMSBusiness.Compare.
        /// </summary>
        public const string RMS_PasswordLine = "Password=";
    }
}
