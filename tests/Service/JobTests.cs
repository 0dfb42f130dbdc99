/*
 * Drives the user operations of MobilityDataService directly. Each test seeds a user with
 * SeedUser, and some add a unit with SeedUnit. The test then builds a request from the user's
 * email, a password and a JSON body, and checks the answer's fields or ErrorData. P1 instead
 * starts the console host under mono and reads its output up to the Enter prompt. It then calls
 * GetVersion over the plain TCP endpoint and the relay endpoint, and presses Enter to stop the
 * host. P1 sets RegURL for its run and restores it afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;
using Tests.AlrodorGo;
using Xunit;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using ZalsaRen.PM.DJango.Security;
using static Tests.Service.ServiceFirm;

namespace Tests.Service
{
    /// <summary>One test per user operation (S1-S4, S15, S24) through MobilityDataService and P1, on the test firm.</summary>
    public class JobTests
    {
        readonly MobilityDataService service = ServiceFirm.Service();

        [Fact]
        public async Task S1_LoginAnswersTheUserAndRejectsAWrongBodyHash()
        {
            SeedUser(200, "pass200");

            var user = await service.Login(Request(Email(200), "pass200", "{}"));
            // The same request with a body hash that does not match its body fails the token
            // check, even with the right password.
            var wrongBody = await service.Login(Request(Email(200), "pass200", "{}", bodyHash: "not-the-body-hash"));

            Assert.Null(user.ErrorData);
            // The values are compared in order: system number, ID, name, login enabled, task codes
            // enabled, time code 1 disabled, and version "1.0".
            Assert.Equal(new object[] { 200, "SVC200", "Service User 200", true, true, false, "1.0" },
                new object[] { user.UserSysID, user.UserId, user.UserName, user.IsLoginEnabled, user.IsTaskCodeEnabled, user.IsTimeCode1Enabled, user.VersionInfo.CurrentVersion });
            Assert.Equal(ErrorCodes.InvalidUserToken, wrongBody.ErrorData.ErrorCode);
        }

        [Fact]
        public async Task S2_ForgotPwdLoginCheckAcceptsTheForgotPasswordHash()
        {
            SeedUser(201, "pass201");
            // A token built by TokenHelper serves as the password for ForgotPwdLoginCheck, which
            // rejects the user's real password with InvalidPasswordToken.
            var forgotPassword = new TokenHelper().GenerateToken(new System.Collections.Generic.List<string> { "<FORGOT_PASSWORD_SECRET>" });

            var user = await service.ForgotPwdLoginCheck(Request(Email(201), forgotPassword, "{}"));
            var withPassword = await service.ForgotPwdLoginCheck(Request(Email(201), "pass201", "{}"));

            Assert.Null(user.ErrorData);
            Assert.Equal(201, user.UserSysID);
            Assert.Equal(ErrorCodes.InvalidPasswordToken, withPassword.ErrorData.ErrorCode);
        }

        [Fact]
        public async Task S3_UpdatePasswordStoresTheNewPasswordForLogin()
        {
            SeedUser(202, "pass202");
            var request = Request(Email(202), "", "{}");
            // The new password travels in Header.Password, set after Request has built the header
            // with an empty one.
            request.Header.Password = "new202";

            var response = service.UpdatePassword(request);
            var login = await service.Login(Request(Email(202), "new202", "{}"));

            // UpdatePassword is synchronous and reports success as the string "True" in Sysid. The
            // stored creation date must equal today with no time part.
            Assert.Equal("True", response.Sysid);
            Assert.Equal(DateTime.Today, Convert.ToDateTime(TestFirm.Scalar("SELECT MEMPasswordCreatedDate FROM MobileEmployee WHERE MEEmpSysNbr = @p0", 202)));
            Assert.Null(login.ErrorData);
        }

        [Fact]
        public void S4_GetVersionAnswersTheConfiguredVersion()
        {
            SeedUser(203, "pass203");

            // An unknown email gets an answer with a null CurrentVersion rather than an error to
            // check.
            var version = service.GetVersion(Request(Email(203), "", "{\"UserAgent\":\"test\",\"AppVersion\":\"0.9\"}"));
            var unknown = service.GetVersion(Request("nobody@firm.example", "", "{}"));

            Assert.Equal(new[] { "1.0", "0" }, new[] { version.CurrentVersion, version.PreviousVersion });
            Assert.Null(unknown.CurrentVersion);
        }

        [Fact]
        public async Task S15_GetFieldAccessSettingsReadsTheUsersUnitSetting()
        {
            SeedUser(204, "pass204");
            // The unit's settings set BillableTime to Hidden and its permission list is empty.
            SeedUnit(200, 204, new[] { ("FieldAccess.BillableTime", (object)"Hidden") }, new (string, int)[0]);

            var access = await service.GetFieldAccessSettings(Request(Email(204), "pass204", "{}"));

            Assert.Null(access.ErrorData);
            Assert.Equal("Hidden", access.BillableTime);
        }

        [Fact]
        public async Task S24_GetUserPermissionReadsTheUsersUnitPermissions()
        {
            SeedUser(205, "pass205");
            // Permissions are name and integer pairs, with 1 granting and 0 denying.
            SeedUnit(210, 205, new (string, object)[0], new[] { ("AlrodorGo.CanUseTime", 1), ("AlrodorGo.CanUseExpense", 0) });

            var permission = await service.GetUserPermission(Request(Email(205), "pass205", "{}"));

            Assert.Null(permission.ErrorData);
            Assert.True(permission.CanUseTime);
            Assert.False(permission.CanUseExpense);
        }

        [Fact]
        public void P1_ConsoleHostOpensItsEndpointsAndAnswersGetVersion()
        {
            SeedUser(206, "pass206");
            var saved = TestFirm.SaveSysParams("RegURL");
            // RegURL "p1firm" becomes the path of the relay address that the host prints and that
            // the second call uses.
            TestFirm.RestoreSysParams(new System.Collections.Generic.List<object[]> { new object[] { "RegURL", 0, "p1firm" } });
            var start = new ProcessStartInfo("mono", "ZalsaRen.PM.DJango.OnPremise.Alrodor.Service.exe")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["TERM"] = "dumb";
            var host = Process.Start(start);
            try
            {
                string output = "", line;
                // Stops at the prompt line, or at the end of the stream if the host exits early.
                // Everything before the prompt, including the endpoint addresses, is kept for the
                // assertions.
                while ((line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("Press [Enter]"))
                    output += line + "\n";

                var request = Request(Email(206), "", "{}");
                var local = new ChannelFactory<IMobilityDataService>(new NetTcpBinding(), "net.tcp://127.0.0.1:9350/AlrodorGo").CreateChannel().GetVersion(request);
                // The relay call uses transport security with a relay access token, the same
                // GetVersion request and the address the host reported.
                var relayBinding = new Microsoft.ServiceBus.NetTcpRelayBinding(Microsoft.ServiceBus.EndToEndSecurityMode.Transport, Microsoft.ServiceBus.RelayClientAuthenticationType.RelayAccessToken);
                var relay = new ChannelFactory<IMobilityDataService>(relayBinding, "sb://127.0.0.1:9351/p1firm").CreateChannel().GetVersion(request);
                // Mono's WCF client leaves an ambient transaction behind, which the next SqlConnection would join.
                System.Transactions.Transaction.Current = null;
                // Sending a line answers the Enter prompt so the host can close; WaitForExit below
                // allows it 30 seconds.
                host.StandardInput.WriteLine();

                Assert.Contains("net.tcp://127.0.0.1:9350/AlrodorGo", output);
                Assert.Contains("sb://127.0.0.1:9351/p1firm", output);
                Assert.Equal("1.0", local.CurrentVersion);
                Assert.Equal("1.0", relay.CurrentVersion);
                Assert.True(host.WaitForExit(30000));
            }
            finally
            {
                // The host is killed if it has not exited, so a failed assertion leaves no process
                // behind, and RegURL is then restored.
                if (!host.HasExited)
                    host.Kill();
                TestFirm.RestoreSysParams(saved);
            }
        }
    }
}
