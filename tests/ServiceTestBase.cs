/*
 * Resets the service's on-disk settings before each test by deleting the Repository and Revisions
 * folders and Clients.xml, writing a fixed Groups.xml, then initializing the service. Parallel
 * test runs are turned off because every test instance works in the same settings folder. The
 * helpers build a client, register it and log it in.
 */
using System.Collections.Generic;
using System.IO;
using TA.SOLMEZO.CMS.BL.DataAccessLayers;
using TA.SOLMEZO.CMS.BL.DataContract;
using TA.SOLMEZO.CmsService;
using TA.SOLMEZO.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CmsService.Tests
{
    /// <summary>
    /// Each test starts with no clients, an empty repository and two groups:
    /// Readers (alice, bob): Projects read, Archive read, Projects/Tests/Locked none; Writers (alice): Projects\Tests all rights, Archive delete.
    /// </summary>
    public abstract class ServiceTestBase
    {
        protected static readonly string Settings = Routines.GetSettingFilePath();
        protected readonly CMSService Service = new CMSService();

        protected ServiceTestBase()
        {
            // Folder names are joined to Settings by plain concatenation, so Settings must already
            // end with a path separator.
            foreach (string folder in new[] { "Repository", "Revisions" })
                if (Directory.Exists(Settings + folder))
                    Directory.Delete(Settings + folder, true);
            // File.Delete does not throw when the file is absent, so a first run needs no check.
            File.Delete(Settings + "Clients.xml");
            CMSDataAccess.Write(Settings + "Groups.xml", new List<GroupInfo>
            {
                new GroupInfo { GroupName = "Readers", Members = { "alice", "bob" }, Folders = { new FolderInfo { FolderPath = "Projects", CanRead = true }, new FolderInfo { FolderPath = "Archive", CanRead = true }, new FolderInfo { FolderPath = "Projects/Tests/Locked" } } },
                new GroupInfo { GroupName = "Writers", Members = { "alice" }, Folders = { new FolderInfo { FolderPath = "Projects\\Tests", CanRead = true, CanWrite = true, CanDelete = true }, new FolderInfo { FolderPath = "Archive", CanDelete = true } } }
            });
            // Runs only after Groups.xml is written, so the service loads these groups.
            Service.InitializeCore();
        }

        protected static ClientInfo NewClient(string userName)
        {
            return new ClientInfo { UserName = userName, MachineName = "PC1", ApplicationPath = "C:\\App" };
        }

        protected ClientInfo Login(string userName)
        {
            // Passes the value returned by registration to login and returns the login value.
            return Service.ClientLogin(Service.RegisterClient(NewClient(userName)).Value).Value;
        }
    }
}
