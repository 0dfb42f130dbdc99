/*
 * Runs each of the library's jobs against the test firm's database and checks the outcome through
 * the library and, where it matters, with direct SQL via TestFirm.Scalar. Tests seed their own
 * employee numbers, 101 to 107, through TestFirm.SeedEmployees, and the user queries in L1 keep
 * only IDs 100 to 199. L4 and L7 rely on outside programs: a mail client found first on PATH,
 * expected to write the mailto text to the file named by MAILCLIENT_OUTBOX, and an SMTP server on
 * this machine that delivers into a maildir. What a test changes for the whole process or firm it
 * puts back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using ZalsaRen.AlrodorGo.Common;
using ZalsaRen.AlrodorGo.DataAccess;
using ZalsaRen.AlrodorGo.DataAccess.Repositories;
using ZalsaRen.AlrodorGo.Entities;
using ZalsaRen.AlrodorGo.Mobility;

namespace Tests.AlrodorGo
{
    /// <summary>One test per job L1-L8 of the AlrodorGo library (001 with 003, 004, 005), on the test firm.</summary>
    public class JobTests
    {
        internal const string MobileEmployeeIdOf = "(SELECT MobileEmployeeID FROM MobileEmployee WHERE MEEmpSysNbr = @p0)";

        /// <summary>The stored form of an earlier password, as the repository's own EncryptDecrypt makes it.</summary>
        internal static string StoredForm(string password) =>
            (string)typeof(UserRepository).GetMethod("EncryptDecrypt", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new UserRepository((AlrodorUtilityEntities)null), new object[] { password });

        [Fact]
        public void L1_GetUsersListsAllUsersFindsOneAndSearches()
        {
            // Employee 103 is seeded with N where the others have Y: the full list still holds it,
            // but the search below is expected not to return it.
            TestFirm.SeedEmployees((101, "AGO101", "Ada Grant", "Y"), (102, "AGO102", "Ben Grant", "Y"), (103, "AGO103", "Cy Grant", "N"));
            var manager = new UserManager();

            var all = manager.GetUsers().Where(u => u.User_ID >= 100 && u.User_ID <= 199).OrderBy(u => u.User_ID).ToList();
            var one = manager.GetUsers(102).Single();
            // The asserts expect exactly these IDs in the 100 to 199 range, so they hold only
            // while no other matching employee of that range is in the firm when this runs.
            var found = manager.GetUsers("AGO10", 0).Where(u => u.User_ID >= 100 && u.User_ID <= 199).Select(u => u.User_ID);

            Assert.Equal(new[] { 101, 102, 103 }, all.Select(u => u.User_ID));
            Assert.Equal(new[] { "AGO103", "Cy Grant", "ago103@firm.example" }, new[] { all[2].User_name, all[2].User_Description, all[2].MobileEmailAddr });
            Assert.Equal(new[] { "AGO102", "Ben Grant", "ago102@firm.example" }, new[] { one.User_name, one.User_Description, one.MobileEmailAddr });
            Assert.Equal(new[] { 101, 102 }, found.OrderBy(id => id));
        }

        [Fact]
        public void L2_UpdateAlrodorUserStoresTheMobileLoginAndUpdateAlrodorUsersEachOne()
        {
            TestFirm.SeedEmployees((104, "AGO104", "Dee Grant", "Y"), (105, "AGO105", "Eve Grant", "Y"), (106, "AGO106", "Fay Grant", "Y"));
            var manager = new UserManager(TestFirm.Details.ServerName, TestFirm.Details.DatabaseName);

            Assert.True(manager.UpdateAlrodorUser(new UserEntity { User_ID = 104, MobileEmailAddr = "dee@mobile.example", Password = "Pw-104a" }));
            // An empty password changes only the address: the read below still expects Pw-104a,
            // and the old-password row count stays 1 after both calls.
            Assert.True(manager.UpdateAlrodorUser(new UserEntity { User_ID = 104, MobileEmailAddr = "dee.grant@mobile.example", Password = "" }));
            Assert.True(manager.UpdateAlrodorUsers(new List<UserEntity> {
                new UserEntity { User_ID = 105, MobileEmailAddr = "eve@mobile.example", Password = "Pw-105a" },
                new UserEntity { User_ID = 106, MobileEmailAddr = "fay@mobile.example", Password = "Pw-106a" } }));

            var dee = manager.GetUsers(104).Single();
            Assert.Equal(new[] { "dee.grant@mobile.example", "Pw-104a" }, new[] { dee.MobileEmailAddr, dee.Password });
            Assert.Equal("dee.grant@mobile.example", TestFirm.Scalar("SELECT MEMobileEmail FROM MobileEmployee WHERE MEEmpSysNbr = @p0", 104));
            Assert.Equal(1, Convert.ToInt32(TestFirm.Scalar("SELECT COUNT(*) FROM MobileOldPasswords WHERE MOPMEID = " + MobileEmployeeIdOf, 104)));
            Assert.Equal(new[] { "Pw-105a", "Pw-106a" }, new[] { 105, 106 }.Select(id => manager.GetUsers(id).Single().Password));
        }

        [Fact]
        public void L3_CheckPrevPasswordFindsAnEarlierPassword()
        {
            TestFirm.SeedEmployees((107, "AGO107", "Gus Grant", "Y"));
            var manager = new UserManager(TestFirm.Details.ServerName, TestFirm.Details.DatabaseName);
            manager.UpdateAlrodorUser(new UserEntity { User_ID = 107, MobileEmailAddr = "gus@mobile.example", Password = "Pw-107a" });
            Assert.False(manager.CheckPrevPassword(107, "old-pass-2024"));

            // Writes the repository's own stored form into the third old-password slot, with @p0 =
            // 107 and @p1 the stored text, so the later check sees exactly what the repository
            // itself would have stored.
            TestFirm.Scalar("UPDATE MobileOldPasswords SET MOPOldPasswordLvl3 = @p1 WHERE MOPMEID = " + MobileEmployeeIdOf, 107, StoredForm("old-pass-2024"));

            Assert.True(manager.CheckPrevPassword(107, "old-pass-2024"));
            Assert.False(manager.CheckPrevPassword(107, "new-pass-2025"));
        }

        [Fact]
        public void L4_ComposeMailHandsTheInviteLinkToTheMailClient()
        {
            string outbox = Path.Combine(Path.GetTempPath(), "alrodorgo-outbox-" + Guid.NewGuid().ToString("N") + ".txt");
            string mailClient = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../stubs/MailClient"));
            string path = Environment.GetEnvironmentVariable("PATH"), directory = Environment.CurrentDirectory;
            try
            {
                // Puts the stubs/MailClient folder first on PATH, joined with ':' as on Unix, so a
                // program looked up by name resolves there before anywhere else.
                Environment.SetEnvironmentVariable("PATH", mailClient + ":" + path);
                Environment.SetEnvironmentVariable("MAILCLIENT_OUTBOX", outbox);
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

                Assert.Equal(0, EmailManager.ComposeMail("ada@firm.example;ben@firm.example"));

                // Waits at most 10 seconds, 100 polls of 100 ms, for the outbox; if it never
                // appears, ReadAllText throws and the test fails.
                for (int i = 0; i < 100 && !File.Exists(outbox); i++)
                    Thread.Sleep(100);
                string body = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template/AlrodorGoTemp.html"));
                // The expected text is a mailto URL with the subject, the addresses as bcc exactly
                // as passed, the template HTML as body, then a trailing '&' and a newline.
                Assert.Equal("mailto:?subject=Welcome to Alrodor® Go!&bcc=ada@firm.example;ben@firm.example&body=" + body + "&\n", File.ReadAllText(outbox));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("MAILCLIENT_OUTBOX", null);
                Environment.CurrentDirectory = directory;
                File.Delete(outbox);
            }
        }

        [Fact]
        public void L5_GetAMPExpiryCallsAPlanEndingInTenDaysExpiringSoon()
        {
            // Ten days past the current UTC time must fall in the 30-days-to-expire band.
            Assert.Equal(AmpCodes.AMP30DaysToExpire, new EntitlementManager().GetAMPExpiry(DateTime.UtcNow.AddDays(10)));
        }

        [Fact]
        public void L6_ControlRepositoryKeepsTheRegisteredUrlAndDraftNotificationSettings()
        {
            var firm = TestFirm.Details;
            // Saves the four system parameters the test overwrites; the finally block writes them
            // back even when an assert fails.
            var saved = TestFirm.SaveSysParams("RegURL", "LDNIsActive", "LDNFrequency", "LDNLastRunTime");
            try
            {
                new ControlRepository(firm.ServerName, firm.DatabaseName).AddUpdateRegUrl("ago-firm-one");
                // The second write, through the parameterless constructor, must land in the same
                // firm: both reads below expect its value, not the first.
                new ControlRepository().AddUpdateRegUrl("ago-firm-two");
                Assert.True(new ControlRepository(firm.ServerName, firm.DatabaseName).AddUpdateLDNSettings(true, "ago-frequency"));

                Assert.Equal("ago-firm-two", new ControlRepository().GetRegisteredURL());
                Assert.Equal("ago-firm-two", new ControlRepository().GetRegisteredURL(firm.ServerName, firm.DatabaseName));
                var settings = new ControlRepository().GetLDNSysParams(firm.ServerName, firm.DatabaseName).ToDictionary(p => p.SpName, p => p.SpTxtValue);
                Assert.Equal(new[] { "True", "ago-frequency" }, new[] { settings["LDNIsActive"], settings["LDNFrequency"] });
                // LDNLastRunTime is expected within one minute of local time, so the settings call
                // must stamp it with the current local time in a form DateTime.Parse reads.
                Assert.InRange(DateTime.Parse(settings["LDNLastRunTime"]), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
            finally
            {
                TestFirm.RestoreSysParams(saved);
            }
        }

        [Fact]
        public void L7_SMTPServiceSendsThroughTheSmtpServerOnThisMachine()
        {
            // The GUID makes the subject unique, so Single below picks this message among all mail
            // in the maildir; it throws if none or several match.
            string subject = "Local drafts " + Guid.NewGuid().ToString("N");
            var smtp = new SMTPService
            {
                FromAddress = "notifications@firm.example",
                DisplayName = Constant.LDNEmail.DisplayName,
                Subject = subject,
                Host = "127.0.0.1",
                Port = Environment.GetEnvironmentVariable("SMTP_PORT") ?? "2525",
                AttachmentAsStream = new MemoryStream(Encoding.UTF8.GetBytes("Ada Grant,2,1")),
                AttachmentName = "drafts.csv"
            };
            smtp.DestinationAddresses.Add("admin@firm.example");

            smtp.SendMessagewithAttachment("<p>Ada Grant has 2 local drafts.</p>");

            // Mail is read from the new folder under SMTP_MAILDIR, /tmp/alrodor-smtp by default;
            // the server on SMTP_PORT, 2525 by default, must deliver there.
            string maildir = Path.Combine(Environment.GetEnvironmentVariable("SMTP_MAILDIR") ?? "/tmp/alrodor-smtp", "new");
            string mail = Directory.GetFiles(maildir).Select(File.ReadAllText).Single(m => m.Contains(subject));
            Assert.Contains("To: admin@firm.example", mail);
            Assert.Contains("drafts.csv", mail);
        }

        [Fact]
        public void L8_RegistryHelperFindsTheDefaultCompanyAndItsServer()
        {
            var helper = new RegistryHelper();

            var firm = helper.GetAlrodorSecureKey();
            var all = helper.GetAllAlrodorSecureKey();

            Assert.Equal("Alrodor" + firm.LicenseCode, firm.DatabaseName);
            Assert.StartsWith("127.0.0.1,", firm.ServerName);
            Assert.Contains(all, c => c.DatabaseName == firm.DatabaseName && c.ServerName == firm.ServerName && c.CustomerName == firm.CustomerName);
        }
    }
}
