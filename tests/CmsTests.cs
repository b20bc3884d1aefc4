/*
 * Drives the CMS service directly through Service from the shared test base. It covers registering
 * clients and issuing tokens, login and the application-path checks, auto login, permission
 * lookups, admin listings, the transactions log, config settings, and one call through a hosted
 * WCF endpoint. Each test reads back what a call stored, either through another service call or
 * from the files under Settings, and checks each refusal by its ResultMessage resource string.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using TA.SOLMEZO.CMS.BL;
using TA.SOLMEZO.CMS.BL.DataContract;
using TA.SOLMEZO.CmsService;
using TA.SOLMEZO.Common;
using Xunit;

namespace CmsService.Tests
{
    public class CmsTests : ServiceTestBase
    {
        [Fact]
        public void RegisterClient_StoresClientWithNewToken()
        {
            Result<ClientInfo> registered = Service.RegisterClient(NewClient("alice"));

            Assert.True(registered.IsSuccess);
            // A successful registration must return a non-empty token, and GetClient must later
            // report that same token for the user name.
            Assert.False(string.IsNullOrEmpty(registered.Value.Token));
            Assert.Equal(registered.Value.Token, Service.GetClient("alice").Value.Token);
        }

        [Fact]
        public void ClientLogin_WithToken_LogsIn()
        {
            ClientInfo client = Service.RegisterClient(NewClient("alice")).Value;
            // The token from registration alone does not let GetPermissions succeed; it only works
            // after ClientLogin.
            Assert.False(Service.GetPermissions(client).IsSuccess);

            Assert.True(Service.ClientLogin(client).IsSuccess);
            Assert.True(Service.GetPermissions(client).IsSuccess);
        }

        [Fact]
        public void ResetApplicatioPath_LetsNextLoginTakeItsPath()
        {
            ClientInfo client = Login("alice");
            client.ApplicationPath = "D:\\Other";
            // A login from a changed application path is refused with the path-changed message
            // instead of taking the new path.
            Assert.Equal(CmsResources.service_ApplicationPathChanged, Service.ClientLogin(client).ResultMessage);

            // After the reset, the next login succeeds and stores the new path. A reset with a
            // wrong token throws a FaultException rather than returning a failed Result.
            Service.ResetApplicatioPath(client);

            Assert.True(Service.ClientLogin(client).IsSuccess);
            Assert.Equal("D:\\Other", Service.GetClient("alice").Value.ApplicationPath);
            client.Token = "wrong";
            Assert.Throws<FaultException>(() => Service.ResetApplicatioPath(client));
        }

        [Fact]
        public void UpdateApplicationPath_StoresPath()
        {
            ClientInfo client = Login("alice");
            client.ApplicationPath = "D:\\New";

            Assert.True(Service.UpdateApplicationPath(client).IsSuccess);
            Assert.Equal("D:\\New", Service.GetClient("alice").Value.ApplicationPath);
            // When the clients file is overwritten with text that is not XML,
            // UpdateApplicationPath reports the failure through IsSuccess instead of throwing.
            File.WriteAllText(Settings + CmsResources.CMSClientsFilePath, "not xml");
            Assert.False(Service.UpdateApplicationPath(client).IsSuccess);
        }

        [Fact]
        public void AutoLogin_MatchesUserMachineAndPath()
        {
            string token = Login("alice").Token;

            // The client is built the same way as at login, so AutoLogin finds the stored client
            // and returns its token. Changing only MachineName to PC2 is enough to refuse it.
            Result<ClientInfo> login = Service.AutoLogin(NewClient("alice"));
            ClientInfo otherMachine = NewClient("alice");
            otherMachine.MachineName = "PC2";

            Assert.Equal(token, login.Value.Token);
            Assert.False(Service.AutoLogin(otherMachine).IsSuccess);
        }

        [Fact]
        public void GetPermissions_UnitesGroupsFolders()
        {
            Result<Permissions> permissions = Service.GetPermissions(Login("alice"));

            // The count and the Archive flags come from the group and folder setup in the test
            // base. Archive must end up readable and deletable but not writable.
            Assert.Equal(4, permissions.Value.Folders.Count);
            FolderInfo archive = permissions.Value.Folders.Single(f => f.FolderPath == "Archive");
            Assert.True(archive.CanRead && archive.CanDelete && !archive.CanWrite);
        }

        [Fact]
        public void GetSpecificFolderPermissions_TakesNearestNamedFolder()
        {
            ClientInfo alice = Login("alice");

            // Tests/Unit takes the rights of Tests, backslashes work as separators, Locked/Old
            // gets no rights at all, and a path with no entry yields every flag false rather than
            // a failure.
            FolderInfo tests = Service.GetSpecificFolderPermissions(alice, "Projects/Tests/Unit").Value;
            FolderInfo docs = Service.GetSpecificFolderPermissions(alice, "Projects\\Docs").Value;
            // The same folder gives bob read without write, so rights depend on the user.
            FolderInfo bobTests = Service.GetSpecificFolderPermissions(Login("bob"), "Projects/Tests").Value;
            FolderInfo locked = Service.GetSpecificFolderPermissions(alice, "Projects/Tests/Locked/Old").Value;
            FolderInfo other = Service.GetSpecificFolderPermissions(alice, "Other").Value;

            Assert.True(tests.CanRead && tests.CanWrite && tests.CanDelete);
            Assert.True(docs.CanRead && !docs.CanWrite && !docs.CanDelete);
            Assert.True(bobTests.CanRead && !bobTests.CanWrite);
            Assert.False(locked.CanRead || locked.CanWrite || locked.CanDelete);
            Assert.False(other.CanRead || other.CanWrite || other.CanDelete);
        }

        [Fact]
        public void AdminLists_GroupsClientsAndMembers()
        {
            Login("alice");
            Login("carol");

            // Both lists come back in name order here. Carol is logged in but belongs to no group,
            // so she is the only client outside a group.
            Assert.Equal(new[] { "Readers", "Writers" }, Service.GetAllGroups().Value.Select(g => g.GroupName));
            Assert.Equal(new[] { "alice", "carol" }, Service.GetAllClients().Value.Select(c => c.UserName));
            Assert.Equal("carol", Service.GetAllClientsNotInAnyGroup().Value.Single().UserName);
            Assert.Equal("alice", Service.GetAllGroupMembers("Writers").Value.Single().UserName);
        }

        [Fact]
        public void RegisterClient_IsWrittenToTransactionsLog()
        {
            Service.RegisterClient(NewClient("alice"));

            // The last log line is tab separated: user, machine, the operation's resource name,
            // then the success flag.
            string line = File.ReadLines(Settings + CmsResources.CMSTransactionsFilePath).Last();
            Assert.Contains("alice\tPC1\t" + CmsResources.AssemblyList_RegisterClient + "\tTrue", line);
        }

        [Fact]
        public void ConfigSettings_DefaultPortAndServerDateTime()
        {
            string configFile = Settings + CmsResources.CMSConfigFilePath;
            // With the config file deleted, GetEnterprisePort must fall back to the default port
            // value.
            File.Delete(configFile);

            Assert.Equal(CmsResources.ConfigSettingValue_EnterPrisePort, Service.GetEnterprisePort());
            // Setting the server time writes it into a new config file, and the default port must
            // be readable from that file afterwards.
            Service.SetEnterpriseServiceDateTimePort("2026-12-18 10:00");

            Assert.Equal("2026-12-18 10:00", new CMSBusiness().GetConfigSetting(configFile, CmsResources.ConfigSetting_Enterprise_ServerDateTime));
            Assert.Equal(CmsResources.ConfigSettingValue_EnterPrisePort, new CMSBusiness().GetConfigSetting(configFile, CmsResources.ConfigSetting_EnterPrisePort));
        }

        [Fact]
        public void RegisterClient_Refusals()
        {
            Service.RegisterClient(NewClient("alice"));

            // An empty user name is refused. User names are matched without regard to case, so
            // Alice clashes with alice.
            Assert.Equal(CmsResources.service_UserNameRequired, Service.RegisterClient(NewClient("")).ResultMessage);
            Assert.Equal(CmsResources.service_AlreadyRegistered, Service.RegisterClient(NewClient("Alice")).ResultMessage);
        }

        [Fact]
        public void WrongToken_IsRefused()
        {
            ClientInfo client = Service.RegisterClient(NewClient("alice")).Value;
            client.Token = "wrong";

            // Login and the permission lookup both refuse a wrong token with the same message.
            Assert.Equal(CmsResources.service_Invalidtoken, Service.ClientLogin(client).ResultMessage);
            Assert.Equal(CmsResources.service_Invalidtoken, Service.GetPermissions(client).ResultMessage);
        }

        [Fact]
        public void UnknownGroupOrClient_Fails()
        {
            Assert.Equal(CmsResources.service_UnknownGroup, Service.GetAllGroupMembers("Nobody").ResultMessage);
            Assert.Equal(CmsResources.service_UnknownClient, Service.GetClient("nobody").ResultMessage);
        }

        [Fact]
        public void RegisterClient_WhenClientsFileCannotBeWritten_FailsWithMessage()
        {
            // A directory at the clients file path makes writing that file fail, so registration
            // must return a failed Result that carries a message.
            Directory.CreateDirectory(Settings + CmsResources.CMSClientsFilePath);
            try
            {
                Result<ClientInfo> result = Service.RegisterClient(NewClient("alice"));

                Assert.False(result.IsSuccess);
                Assert.False(string.IsNullOrEmpty(result.ResultMessage));
            }
            finally
            {
                // Removing the directory in finally lets later tests start with a usable clients
                // path even if an assertion fails.
                Directory.Delete(Settings + CmsResources.CMSClientsFilePath);
            }
        }

        [Fact]
        public void StartedService_AnswersWcfClient()
        {
            // Port 18731 is written to config before Program.Start, so the host listens where the
            // channel factory connects.
            new CMSBusiness().SetConfigSetting(Settings + CmsResources.CMSConfigFilePath, new ConfigSection { Name = CmsResources.ConfigSetting_EnterPrisePort, Value = "18731" });
            ServiceHost host = Program.Start();
            try
            {
                ChannelFactory<ICMSService> factory = new ChannelFactory<ICMSService>(new BasicHttpBinding(), new EndpointAddress("http://localhost:18731/CmsService.svc"));
                Result<ClientInfo> registered = factory.CreateChannel().RegisterClient(NewClient("alice"));
                factory.Close();

                Assert.True(registered.IsSuccess);
                // A client registered over HTTP must be visible to the in-process Service, so both
                // read the same store.
                Assert.Equal(registered.Value.Token, Service.GetClient("alice").Value.Token);
            }
            finally
            {
                // Closing the host in finally frees the port even when an assertion fails.
                host.Close();
            }
        }
    }
}
