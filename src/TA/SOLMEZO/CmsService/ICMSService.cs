/*
 * WCF service contract covering client registration and login, group and client lookups, folder
 * permissions, and file upload, download, deletion and comparison. Most operations wrap their data
 * in Result or Result<T>, while file transfer uses RemoteFileInfo, DownloadRequest and FileResult.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Generic;
using System.ServiceModel.Activation;
using System.Security.Permissions;
using System.ServiceModel.Dispatcher;
using System.Web.Services;

using TA.SOLMEZO.Common;
using TA.SOLMEZO.CMS.BL;
using TA.SOLMEZO.CMS.BL.DataContract;
using TA.SOLMEZO.CMS.BL.DataAccessLayers; 
using TA.SOLMEZO.RMS.BL;

namespace TA.SOLMEZO.CmsService
{
    /// <summary>
    /// Every member is marked OperationContract, so each one is exposed by the service; the
    /// attribute names no callback contract.
    /// </summary>
    [ServiceContract]
    public interface ICMSService
    {
        [OperationContract]
        Result<ClientInfo> RegisterClient(ClientInfo clientInfo);

        [OperationContract]
        void ResetApplicatioPath(ClientInfo clientInfo);

        [OperationContract]
        Result<ClientInfo> ClientLogin(ClientInfo clientInfo);

        [OperationContract]
        Result<Permissions> GetPermissions(ClientInfo clientInfo);

        [OperationContract]
        Result<FolderInfo> GetSpecificFolderPermissions(ClientInfo clientInfo,string folderPath);

        [OperationContract]
        Result<ClientInfo> UpdateApplicationPath(ClientInfo client);

        [OperationContract]
        Result<ClientInfo> AutoLogin(ClientInfo client);

        /// <summary>
        /// Takes no arguments, so the group list does not depend on any client.
        /// </summary>
        [OperationContract]
        Result<List< GroupInfo>> GetAllGroups( );

        [OperationContract]
        Result<List<ClientInfo>> GetAllClients();

        [OperationContract]
        Result<List<ClientInfo>> GetAllClientsNotInAnyGroup();

        [OperationContract]
        Result<List<ClientInfo>> GetAllGroupMembers(string groupName);

        [OperationContract]
        Result<ClientInfo> GetClient(string UserName);

        [OperationContract]
        Result<FolderSequence> GetRootDirectoryList(ClientInfo client);

        [OperationContract]
        Result<FolderDetail> GetUnionofFolderPermissionsWithChildDetails(ClientInfo client, string folderPath);

        /// <summary>
        /// Upload, download and delete pass whole message objects instead of separate parameters.
        /// </summary>
        [OperationContract]
        FileResult UploadFile(RemoteFileInfo request);

        [OperationContract]
        RemoteFileInfo DownloadFile(DownloadRequest request);

        /// <summary>
        /// Returns a plain Result with no payload, unlike most of the lookups.
        /// </summary>
        [OperationContract]
        Result IsFileExists(string fileName, string folderPath);

        [OperationContract]
        FileResult DeleteFile(DownloadRequest request);

        /// <summary>
        /// Returns a bare bool instead of a Result, as HasPassword also does, and takes a checksum
        /// from the client along with the file name and folder.
        /// </summary>
        [OperationContract]
        bool IsOverWrite(string fileName, string folderPath, ClientInfo client, string clientChecksum);

        [OperationContract]
        bool HasPassword(string fileName, string folderPath);
		
		
        /// <summary>
        /// Takes a password together with the client, and its payload is a string array.
        /// </summary>
        [OperationContract]
        Result<string[]> Compare(string fileName, string folderPath, string Password, ClientInfo client);

        [OperationContract]
        Result<List<RMSFileInfo>> GetCollectionOfFileInfo(List<string>lstRmsFilePath, ClientInfo client);

        [OperationContract]
        Result<List<RMSFileInfo>> GetRunSuiteTestFiles(string fileName, string filePath, ClientInfo client);
    }

    
}
