/*
 * Checks the rules the user operations share. These are the errors for a failed token, the send
 * permissions read from the menu permission text, a fault for an unregistered firm, keeping the
 * password on an empty update, and the default field access. Every test seeds its own user first.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Tests.AlrodorGo;
using Xunit;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using static Tests.Service.ServiceFirm;

namespace Tests.Service
{
    /// <summary>The token check, menu permissions, firm lookup and defaults the user operations rest on.</summary>
    public class RuleTests
    {
        readonly MobilityDataService service = ServiceFirm.Service();

        [Theory]
        [InlineData("wrong-password", true, true, ErrorCodes.InvalidPasswordToken)]
        [InlineData("pass210", false, true, ErrorCodes.UserTokenExpired)]
        [InlineData("pass210", true, false, ErrorCodes.UserTokenExpired)]
        public async Task LoginAnswersEachTokenFailureWithItsError(string password, bool knownEmail, bool mobileUser, ErrorCodes expected)
        {
            SeedUser(210, "pass210");
            // Deleting the MobileEmployee row leaves a user who is known but not a mobile user,
            // giving the same error as an unknown email.
            if (!mobileUser)
                TestFirm.Scalar("DELETE FROM MobileEmployee WHERE MEEmpSysNbr = @p0", 210);

            var user = await service.Login(Request(knownEmail ? Email(210) : "nobody@firm.example", password, "{}"));

            Assert.Equal(expected, user.ErrorData.ErrorCode);
            // Every failed login answers with UserSysID 0.
            Assert.Equal(0, user.UserSysID);
        }

        [Fact]
        public async Task AnOperationWithABadTokenAnswersInvalidUserTokenOnly()
        {
            SeedUser(211, "pass211");
            SeedUnit(220, 211, new (string, object)[0], new[] { ("AlrodorGo.CanUseTime", 1) });

            // Even with the time permission granted, a wrong password yields only the token error
            // and no permissions.
            var permission = await service.GetUserPermission(Request(Email(211), "wrong-password", "{}"));

            Assert.Equal(ErrorCodes.InvalidUserToken, permission.ErrorData.ErrorCode);
            Assert.False(permission.CanUseTime);
        }

        /// <summary>Menu permission 1 allows both; 90 sending time, 91 sending expenses; a short or missing text allows nothing past its end.</summary>
        [Theory]
        [InlineData(null, true, false, false)]
        [InlineData("Y", true, true, true)]
        [InlineData("Y", false, false, false)]
        [InlineData("N", true, false, false)]
        [InlineData(89, true, true, false)]
        [InlineData(90, true, false, true)]
        public async Task LoginReadsTheSendPermissionsFromTheMenuPermissions(object menu, bool askForPermissions, bool sendTime, bool sendExpense)
        {
            // An integer puts a single Y after that many N characters. So 89 sets the 90th
            // character (time only) and 90 sets the 91st (expenses only). Plain "Y" sets the first
            // character, which allows both, but only when the request asks for permissions.
            string menuPermissions = menu is int position ? new string('N', position) + "Y" : (string)menu;
            SeedUser(212, "pass212", menuPermissions);
            var request = Request(Email(212), "pass212", "{}");
            request.Header.HasSendToAlrodorPerm = askForPermissions;

            var user = await service.Login(request);

            Assert.Null(user.ErrorData);
            Assert.Equal(new[] { sendTime, sendExpense }, new[] { user.HasPermSendTimeToAlrodor, user.HasPermSendExpenseToAlrodor });
        }

        [Fact]
        public async Task AnUnregisteredFirmFaults()
        {
            SeedUser(213, "pass213");
            var request = Request(Email(213), "pass213", "{}");
            request.Header.FirmID = "NoSuchFirm";

            // An unknown FirmID throws FaultException instead of answering with ErrorData.
            await Assert.ThrowsAsync<FaultException>(() => service.Login(request));
        }

        [Fact]
        public async Task UpdatePasswordWithoutAPasswordKeepsTheStoredOne()
        {
            SeedUser(214, "pass214");
            var request = Request(Email(214), "", "{}");
            // An empty new password still reports "True", and the old password then logs in.
            request.Header.Password = "";

            Assert.Equal("True", service.UpdatePassword(request).Sysid);
            Assert.Null((await service.Login(Request(Email(214), "pass214", "{}"))).ErrorData);
        }

        [Fact]
        public async Task FieldAccessIsEnabledWhenNoUnitOfTheUserSetsIt()
        {
            SeedUser(215, "pass215");

            // With no unit seeded for this user, BillableTime defaults to "Enabled".
            var access = await service.GetFieldAccessSettings(Request(Email(215), "pass215", "{}"));

            Assert.Equal("Enabled", access.BillableTime);
        }
    }
}
