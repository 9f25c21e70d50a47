/*
 * Checks login, permissions and roles against users inserted directly into tbl_ServiceUser and
 * tbl_ServiceUserPermission under a fresh user name.
 */
using System;
using System.Security.Principal;
using System.ServiceModel;
using LMSWcfServices.AuthenticateLib;
using Xunit;
using static LMSWcfServices.Tests.TestData;

namespace LMSWcfServices.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void LoginPermissionAndRole_ComeFromTheServiceUserTables()
        {
            string userName = NewId("user");
            Sql("INSERT INTO Elvanex.tbl_ServiceUser (UserName, Password, RoleType) VALUES (@p0, 'Secret', 'Admin')", userName);
            int userId = Convert.ToInt32(Sql("SELECT Id FROM Elvanex.tbl_ServiceUser WHERE UserName = @p0", userName));
            Sql("INSERT INTO Elvanex.tbl_ServiceUserPermission (UserId, ClientName, Operation) VALUES (@p0, 'LMSServicesClient', 'GetScorData')", userId);
            var validator = new UserNamePassValidator();
            var dr = new DataRespository.DataRespository();

            // The upper-cased user name still logs in, while the password "secret" in the wrong
            // case is refused.
            validator.Validate(userName.ToUpper(), "Secret");
            Assert.Throws<FaultException>(() => validator.Validate(userName, "secret"));
            // A wrong password and an unknown user are refused alike, so no user name is given away.
            string wrongPassword = Assert.Throws<FaultException>(() => validator.Validate(userName, "wrong")).Message;
            Assert.Equal(wrongPassword, Assert.Throws<FaultException>(() => validator.Validate(NewId("user"), "Secret")).Message);
            // A permission holds only for the exact client and operation granted, so another
            // operation or client is refused.
            Assert.True(dr.CheckUserPermission(userId, "LMSServicesClient", "GetScorData"));
            Assert.False(dr.CheckUserPermission(userId, "LMSServicesClient", "FlushData"));
            Assert.False(dr.CheckUserPermission(userId, "OtherClient", "GetScorData"));
            // The role comes from the RoleType column, 'Admin' here, so no other role name is
            // granted.
            Assert.True(new CustomPrincipal(new GenericIdentity(userName)).IsInRole("Admin"));
            Assert.False(new CustomPrincipal(new GenericIdentity(userName)).IsInRole("Student"));
        }
    }
}
