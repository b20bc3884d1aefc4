using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Web.Services;
using TA.SOLMEZO.CMS.BL;
using TA.SOLMEZO.CMS.BL.CacheMgmt;
using TA.SOLMEZO.CMS.BL.DataContract;
using TA.SOLMEZO.Common;
using TA.SOLMEZO.Common.ApplicationLog;
using TA.SOLMEZO.RMS.BL;
namespace TA.SOLMEZO.CmsService
{
    #region Service Contracts

    #region FileResult
    [MessageContract]
    public class FileResult
    {
        [MessageHeader(MustUnderstand = true)]
        public string FileName;
        [MessageHeader(MustUnderstand = true)]
        public string FileId;
        [MessageHeader(MustUnderstand = true)]
        public bool IsSuccess;
        [MessageHeader(MustUnderstand = true)]
        public string Message;
        [MessageHeader(MustUnderstand = true)]
        public string CheckSum;
    }
    #endregion FileResult

    #region RemoteFileInfo 
    [MessageContract]
    public class RemoteFileInfo : IDisposable
    {
        [MessageHeader(MustUnderstand = true)]
        public string FileName;
        [MessageHeader(MustUnderstand = true)]
        public long Length;
        [MessageHeader(MustUnderstand = true)]
        public string FolderPath;
        [MessageHeader(MustUnderstand = true)]
        public ClientInfo Client;
        [MessageHeader(MustUnderstand = true)]
        public bool IsSuccess;
        [MessageHeader(MustUnderstand = true)]
        public string Message;
        [MessageHeader(MustUnderstand = true)]
        public string CheckSum;
        [MessageHeader(MustUnderstand = true)]
        public string GmtFileCreateDateTime;
        [MessageHeader(MustUnderstand = true)]
        public string GmtFileUpdateDateTime;
        [MessageHeader(MustUnderstand = true)]
        public string BackupFileTime;
        [MessageBodyMember(Order = 1)]
        public System.IO.Stream FileByteStream;

        public void Dispose()
        {
            if (this.FileByteStream != null)
            {
                this.FileByteStream.Close();
                this.FileByteStream = null;
            }
        }
    }
    #endregion RemoteFileInfo

    #region DownloadRequest
    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember]
        public string FileName;
        [MessageBodyMember]
        public string FileId;
        [MessageBodyMember]
        public string FolderPath;
        [MessageHeader(MustUnderstand = true)]
        public ClientInfo Client;
    }
    #endregion DownloadRequest

    #endregion Service Contracts



    #region Service Class
    public class CMSService : ICMSService
    {
        private CMSBusiness cmsBusiness;
        private RMSBusiness rmsBusiness;
        public CMSService()
        {
            #region Initialise CMS BusinessLayer
            cmsBusiness = new CMSBusiness();


            #endregion
            #region Initialize RMS Business
            rmsBusiness = new RMSBusiness();
            #endregion
        }
        #region Common for Client and Enterprise

        #region RegisterClient  [Client]
        /// <summary>
        /// This enables the client to register to cms before Logging-In to cms
        /// </summary>
        /// <returns>List of Error Messages based on operation or client details for success</returns>
        public Result<ClientInfo> RegisterClient(ClientInfo client)
        {

            try
            {
                var result = cmsBusiness.RegisterClient(client);
                cmsBusiness.AddClientDetToCMSTransaction(client, result, CmsResources.AssemblyList_RegisterClient);
                //Return result
                return ResultsInfo.SetandLogResult<ClientInfo>(result, Modules.CMSBusiness, new StackFrame().GetMethod().Name);
            }
            catch (Exception ex)
            {
                return ResultsInfo.HandleException<ClientInfo>(new ExceptionInfo(ex), null, Modules.CMSBusiness, new StackFrame().GetMethod().Name);
            }
        }

        #endregion RegisterClient

        #region ClientLogin  [Client]
        /// <summary>
        /// This enables client to Login to CMS
        /// </summary>
        /// <returns>List of Error Messages based on operation or token for success</returns>
        public Result<ClientInfo> ClientLogin(ClientInfo client)
        {
            try
            {
                var result = cmsBusiness.ClientLogin(client);
                cmsBusiness.AddClientDetToCMSTransaction(client, result, CmsResources.AssemblyList_ClientLogin);
                //Return result
                return ResultsInfo.SetandLogResult<ClientInfo>(result, Modules.CMSBusiness, new StackFrame().GetMethod().Name);
            }
            catch (Exception ex)
            {
                return ResultsInfo.HandleException<ClientInfo>(new ExceptionInfo(ex), null, Modules.CMSBusiness, new StackFrame().GetMethod().Name);
            }
        }

        #endregion ClientLogin

        #region ResetApplicatioPath    [Client]
        /// <summary>
        /// This enables the client to  resets Application Path when he is trying to login from a machine which he had previously logged in with a different working directory
        /// </summary>
        public void ResetApplicatioPath(ClientInfo clientInfo)
        {
            try
            {
                var result = cmsBusiness.ResetApplicationPath(clientInfo);
                if (!result.IsSuccess)
                    throw new FaultException(result.ResultMessage);
            }
            catch (Exception ex)
            {
                ApplicationLog.Write(LogTypes.ERROR, Modules.CMSBusiness, new StackFrame().GetMethod().Name, string.Empty, ex);
                throw new FaultException(ex.Message);
            }
        }
        #endregion ResetApplicatioPath

        #region GetPermissions  [Client]
        /// <summary>
        /// Enables the client to get CMS permissions with his Client info
        /// </summary>
        /// <returns>List of Permissions based on client info</returns>
        public Result<Permissions> GetPermissions(ClientInfo client)
        {
            //create permissions obj based on client
            return cmsBusiness.GetPermissions(client);

        }
        #endregion GetPermissions

        #endregion Common for Client and Enterprise

        #region Ondemand for Client

        #region UpdateApplicationPath  [Client]
        /// <summary>
        /// This enables on-demand client to update his working directory in Config file 
        /// </summary>
        public Result<ClientInfo> UpdateApplicationPath(ClientInfo client)
        {
            try
            {
                return cmsBusiness.UpdateApplicationPath(client);
            }
            catch (Exception ex)
            {
                return ResultsInfo.HandleException<ClientInfo>(new ExceptionInfo(ex), null, Modules.CMSBusiness, new StackFrame().GetMethod().Name);
            }

        }
        #endregion UpdateApplicationPath

        #region AutoLogin  [Client]
        /// <summary>
        /// This enables on demand client to login to CMS with out token 
        /// </summary>
        public Result<ClientInfo> AutoLogin(ClientInfo client)
        {
            try
            {
                var result = cmsBusiness.CheckforAutoLogin(client);
                cmsBusiness.AddClientDetToCMSTransaction(client, result, CmsResources.AssemblyList_AutoLogin);
                //Return result
                return ResultsInfo.SetandLogResult<ClientInfo>(result, Modules.CMSBusiness, new StackFrame().GetMethod().Name);
            }
            catch (Exception ex)
            {
                return ResultsInfo.HandleException<ClientInfo>(new ExceptionInfo(ex), null, Modules.CMSBusiness, new StackFrame().GetMethod().Name);
            }
        }
        #endregion AutoLogin

        #region GetSpecificFolderPermissions  [Client]

        /// <summary>
        /// This service lets client to get his permission for the specified folder path
        /// </summary>
        public Result<FolderInfo> GetSpecificFolderPermissions(ClientInfo clientInfo, string folderPath)
        {
            return cmsBusiness.GetSpecificFolderPermissions(clientInfo, folderPath);
        }

        #endregion GetSpecificFolderPermissions

        #endregion Ondemand for Client

        #region Enterprise for Admin

        #region GetAllGroups [Enterprise]
        /// <summary>
        /// This enables admin to get information about all groups
        /// </summary>
        /// <returns>List of Group Info</returns>
        public Result<List<GroupInfo>> GetAllGroups()
        {
            return cmsBusiness.GetAllGroups();
        }
        #endregion GetAllGroups

        #region GetAllClients [Enterprise]

        public Result<List<ClientInfo>> GetAllClients()
        {

            return cmsBusiness.GetAllClients();
        }
        #endregion GetAllClients

        #region GetAllClientsNotInAnyGroup[Enterprise]

        /// <summary>
        /// This enables admin to get information of all clients who are not assigned to any group
        /// </summary>
        public Result<List<ClientInfo>> GetAllClientsNotInAnyGroup()
        {
            return cmsBusiness.GetAllClientsNotInAnyGroup();
        }
        #endregion GetAllClientsNotInAnyGroup

        #region GetAllGroupMembers [Enterprise]

        /// <summary>
        /// This enables admin to get information about all clients in the specified group
        /// </summary>
        public Result<List<ClientInfo>> GetAllGroupMembers(string groupName)
        {

            return cmsBusiness.GetAllGroupMembers(groupName);
        }
        #endregion GetAllGroupMembers

        #region GetClient [Enterprise]

        /// <summary>
        /// This enables admin to get specific client detials
        /// </summary>
        public Result<ClientInfo> GetClient(string UserName)
        {

            return cmsBusiness.GetSpecificClient(UserName);
        }
        #endregion GetClient

        #region GetEnterprisePort [Enterprise]
        /// <summary>
        /// This enables admin to get port  
        /// </summary>
        public string GetEnterprisePort()
        {
            string port = this.cmsBusiness.GetConfigSetting(Routines.GetSettingFilePath() + CmsResources.CMSConfigFilePath, CmsResources.ConfigSetting_EnterPrisePort);

            if (port.Equals(string.Empty))
            {
                ConfigSection newConfigSection = new ConfigSection();
                newConfigSection.Name = CmsResources.ConfigSetting_EnterPrisePort;
                newConfigSection.Value = CmsResources.ConfigSettingValue_EnterPrisePort;
                this.cmsBusiness.SetConfigSetting(Routines.GetSettingFilePath()  + CmsResources.CMSConfigFilePath, newConfigSection);
                return CmsResources.ConfigSettingValue_EnterPrisePort;
            }
            else
                return port;

        }
        #endregion GetEnterprisePort

        #region SetEnterpriseServiceDateTimePort [Enterprise]
        /// <summary>
        /// This method is for admin to set server date time
        /// </summary>
        /// <param name="dateTime"></param>
        public void SetEnterpriseServiceDateTimePort(string dateTime)
        {
            ConfigSection newConfigSection = new ConfigSection();
            newConfigSection.Name = CmsResources.ConfigSetting_Enterprise_ServerDateTime;
            newConfigSection.Value = dateTime;
            this.cmsBusiness.SetConfigSetting(Routines.GetSettingFilePath() + CmsResources.CMSConfigFilePath, newConfigSection);
        }
        #endregion SetEnterpriseServiceDateTimePort

        #endregion Enterprise for Admin

        #region Common for Client Enterprise

        #region GetRootDirectoryList
        /// <summary>
        /// GetRootDirectoryList
        /// </summary>
        /// <param name="client">Client Name and Client Token</param>
        /// <returns>Root Directory list sequence</returns>
        public Result<FolderSequence> GetRootDirectoryList(ClientInfo client)
        {
            return this.rmsBusiness.GetRootDirectoryList(client);
        }
        #endregion GetRootDirectoryList
        #region GetUnionofFolderPermissionsWithChildDetails
        /// <summary>
        /// GetUnionofFolderPermissionsWithChildDetails
        /// </summary>
        /// <param name="client">Client Token</param>
        /// <param name="folderPath">Folder Path</param>
        /// <returns>FolderDetail</returns>
        public Result<FolderDetail> GetUnionofFolderPermissionsWithChildDetails(ClientInfo client, string folderPath)
        {
            return this.rmsBusiness.GetUnionofFolderPermissionsWithChildDetails(client, folderPath);
        }
        #endregion GetUnionofFolderPermissionsWithChildDetails

        #region UploadFile [Client]
        /// <summary>
        /// This lets client to upload file
        /// </summary>
        /// <param name="request"> This is a class which has file name, folder path, fileinfo stream, client connection, GMT create and Update time and backup time </param>
        public FileResult UploadFile(RemoteFileInfo request)
        {

            FileResult fileInfo = new FileResult();

            try
            {
                Result<FolderDetail> result = this.rmsBusiness.UploadFile(request.FileName, request.FolderPath, request.FileByteStream, request.Client, request.GmtFileCreateDateTime, request.GmtFileUpdateDateTime, request.BackupFileTime);

                if (result.IsSuccess)
                {
                    fileInfo.IsSuccess = true;
                    fileInfo.FileName = request.FileName;
                    fileInfo.FileId = CmsResources.FolderSequence_NoChild;
                    fileInfo.Message = result.ResultMessage; //Upload Success
                }
                else
                {
                    fileInfo.IsSuccess = false;
                    fileInfo.FileName = request.FileName;
                    fileInfo.FileId = CmsResources.service_Invalidtoken;
                    fileInfo.Message = result.ResultMessage; //Upload Failed
                }

            }
            catch (Exception ex)
            {
                fileInfo.IsSuccess = false;
                fileInfo.FileName = request.FileName;
                fileInfo.FileId = string.Empty;
                fileInfo.Message = ex.Message;
              
            }
            return fileInfo;
        }
        #endregion UploadFile

        #region DownloadFile [Client]
        /// <summary>
        /// This lets the client to download a file he has permission to
        /// </summary>
        /// <param name="request">This is a class which has file name, file id, folderpath and client information</param>
        public RemoteFileInfo DownloadFile(DownloadRequest request)
        {
            RemoteFileInfo remoteFileInfo = new RemoteFileInfo();
            remoteFileInfo.FileName = request.FileName;
            string checksum = string.Empty;

            int revOrrefColId = 0;
            int.TryParse(request.FileId, out revOrrefColId);
            Result<Stream> downloadResult = this.rmsBusiness.Download(request.FileName, request.FolderPath, revOrrefColId, request.Client, ref checksum, ref remoteFileInfo.GmtFileCreateDateTime, ref remoteFileInfo.GmtFileUpdateDateTime);
            remoteFileInfo.IsSuccess = downloadResult.IsSuccess;
            remoteFileInfo.Message = downloadResult.ResultMessage;


            if (downloadResult.IsSuccess)
            {
                remoteFileInfo.FileByteStream = downloadResult.Value;
                remoteFileInfo.CheckSum = checksum;
                remoteFileInfo.Length = downloadResult.Value.Length;
            }
            else
            {
                remoteFileInfo.FileByteStream = null;
            }

            return remoteFileInfo;
        }

        #endregion DownloadFile

        #region IsFileExists [Client]
        /// <summary>
        /// Checks file is present in the specified folder or not.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="folderPath"></param>
        public Result IsFileExists(string fileName, string folderPath)
        {
            return this.rmsBusiness.IsFileExists(fileName, folderPath);
        }

        #endregion IsFileExists

        #region IsOverWrite [Client]
        /// <summary>
        /// To check the file is a conflicted file or not
        /// </summary>
        public bool IsOverWrite(string fileName, string folderPath, ClientInfo client, string clientChecksum)
        {
            return this.rmsBusiness.IsOverWirte(fileName, folderPath, client, clientChecksum);
        }

        #endregion IsOverWrite


        #region HasPassword [Client]
        /// <summary>
        /// this checks file is password protected or not
        /// </summary>
        /// <returns>true if the file is password protected, otherwise false</returns>
        public bool HasPassword(string fileName, string folderPath)
        {
            return rmsBusiness.HasPassword(fileName, folderPath);
        }

        #endregion HasPassword

        #region DeleteFile [Client]
        /// <summary>
        /// This lets the client to delete the file or folder by specifying file name and folder path
        /// </summary>
        /// <param name="request">this is a class with file name and folder path</param>
        public FileResult DeleteFile(DownloadRequest request)
        {
            FileResult fileInfo = new FileResult();
            int revOrrefColId = 0;
            int.TryParse(request.FileId, out revOrrefColId);

            try
            {

                Result result = this.rmsBusiness.DeleteFile(request.FileName, request.FolderPath, request.Client, revOrrefColId);
                fileInfo.FileName = request.FileName;
                fileInfo.IsSuccess = result.IsSuccess;
                fileInfo.Message = result.ResultMessage;


            }
            catch (Exception ex)
            {
                fileInfo.FileName = request.FileName;
                fileInfo.IsSuccess = false;
                fileInfo.Message = ex.Message;
            }
            return fileInfo;

        }
        #endregion DeleteFile


        #region Compare  [Client]
        /// <summary>
        /// This lets the client to compare 2 files of same name and folder path, one which is currently present in client system and other which is present in Enterprise system
        /// </summary>
        public Result<string[]> Compare(string fileName, string folderPath, string password, ClientInfo client)
        {
            return this.rmsBusiness.Compare(fileName, folderPath, password, client);
        }

        #endregion Compare

        #region GetCollectionOfFileInfo
        /// <summary>
        /// Lets the client get the files or folders based on given path list
        /// </summary>
        /// <param name="lstRmsFilePath">List of file or folder paths</param>
        /// <param name="client">Client Information Object</param>
        public Result<List<RMSFileInfo>> GetCollectionOfFileInfo(List<string> lstRmsFilePath, ClientInfo client)
        {
            return this.rmsBusiness.GetRMSFileInfo(lstRmsFilePath, client);
        }
        #endregion GetCollectionOfFileInfo

        #region InitializeCore
        public void InitializeCore()
        {
            this.rmsBusiness.InitializeCore();
        }
        #endregion InitializeCore

        #region GetRunSuiteTestFiles [Client]
        /// <summary>
        /// This enables client to get Runsuite File details.
        /// </summary>
        /// <param name="fileName">File Name</param>
        /// <param name="filePath">File Path</param>
        /// <param name="client">Client Info</param>
        /// <returns>List of RMS file info</returns>

        public Result<List<RMSFileInfo>> GetRunSuiteTestFiles(string fileName, string filePath, ClientInfo client)
        {
            return this.rmsBusiness.GetRunSuiteTestFiles(fileName, filePath, client);
        }
        #endregion GetRunSuiteTestFiles
        #endregion Common for Client Enterprise
    }
    #endregion Service Class

}
