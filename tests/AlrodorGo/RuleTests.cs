/*
 * Checks the AlrodorGo rules against the test firm: user search by start or part of ID or name,
 * the skipped first old-password level, the entitlement expiry bands, mail composing without its
 * template, the SMTP guard on addressees and the registry's demand for a default company. The
 * database tests reseed employees 100-199 first. The tests that change the working directory or
 * the registry put the old state back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;
using ZalsaRen.AlrodorGo.Common;
using ZalsaRen.AlrodorGo.Entities;
using ZalsaRen.AlrodorGo.Mobility;

namespace Tests.AlrodorGo
{
    /// <summary>The rules and error paths the AlrodorGo jobs rest on.</summary>
    public class RuleTests
    {
        [Theory]
        [InlineData("AGO10", 0, new[] { 101, 102 })]
        [InlineData("Grant", 0, new int[0])]
        [InlineData("Grant", 1, new[] { 101, 102 })]
        [InlineData("Cy", 1, new int[0])]
        public void SearchMatchesTheStartOrAnyPartOfIdOrNameOfTimekeepersOnly(string search, int searchType, int[] expected)
        {
            // Only 101 and 102 are timekeepers; 103 is seeded as "N", so the "Cy" row shows that a
            // non-timekeeper is not returned even when its name matches.
            TestFirm.SeedEmployees((101, "AGO101", "Ada Grant", "Y"), (102, "AGO102", "Ben Grant", "Y"), (103, "AGO103", "Cy Grant", "N"));

            // Type 0 matches from the start and type 1 any part: "AGO10" under 0 gives 101 and
            // 102, while "Grant" under 0 finds nothing because nothing starts with it. Ids outside
            // 100-199 are dropped so other firm rows cannot change the result.
            var found = new UserManager().GetUsers(search, searchType).Select(u => u.User_ID).Where(id => id >= 100 && id <= 199);

            Assert.Equal(expected, found.OrderBy(id => id));
        }

        [Fact]
        public void CheckPrevPasswordPassesOverTheFirstLevel()
        {
            TestFirm.SeedEmployees((108, "AGO108", "Hal Grant", "Y"));
            var manager = new UserManager();
            manager.UpdateAlrodorUser(new UserEntity { User_ID = 108, MobileEmailAddr = "hal@mobile.example", Password = "Pw-108a" });

            // Writes the stored form of a former password into level 1 of employee 108's
            // old-password row, with 108 bound as @p0; CheckPrevPassword still answers false, so
            // level 1 is passed over.
            TestFirm.Scalar("UPDATE MobileOldPasswords SET MOPOldPasswordLvl1 = @p1 WHERE MOPMEID = " + JobTests.MobileEmployeeIdOf, 108, JobTests.StoredForm("old-pass-2024"));

            Assert.False(manager.CheckPrevPassword(108, "old-pass-2024"));
        }

        [Theory]
        [InlineData(31, AmpCodes.AMPValid)]
        [InlineData(30, AmpCodes.AMP30DaysToExpire)]
        [InlineData(0, AmpCodes.AMPExpired)]
        public void GetAMPExpiryCountsThirtyDaysAsExpiringSoonAndNoneLeftAsExpired(int days, AmpCodes expected)
        {
            // The expiry date is set relative to now: 31 days left is valid, 30 is counted as
            // expiring soon and 0 is already expired.
            Assert.Equal(expected, new EntitlementManager().GetAMPExpiry(DateTime.UtcNow.AddDays(days)));
        }

        [Fact]
        public void ComposeMailAnswersOneWithoutItsTemplate()
        {
            string directory = Environment.CurrentDirectory;
            try
            {
                // A fresh empty temporary directory holds no mail template, so ComposeMail returns
                // 1. The working directory is process-wide, so it is restored in finally.
                Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

                Assert.Equal(1, EmailManager.ComposeMail("ada@firm.example"));
            }
            finally
            {
                Environment.CurrentDirectory = directory;
            }
        }

        [Fact]
        public void SMTPServiceRefusesAMessageWithoutAddressees()
        {
            var smtp = new SMTPService { FromAddress = "notifications@firm.example", Host = "127.0.0.1" };

            Assert.Throws<ArgumentException>(() => smtp.SendMessage("<p>no one</p>"));
        }

        [Fact]
        public void RegistryHelperRefusesCompaniesWithoutADefault()
        {
            using (var alrodor = Registry.LocalMachine.OpenSubKey(@"Software\Alrodor\Alrodor", true))
            {
                // Collects the companies whose unnamed default value is "0". Setting them to "1"
                // leaves no company marked as default, and the same list is used to put "0" back.
                var defaults = alrodor.GetSubKeyNames().Where(name => Convert.ToString(alrodor.OpenSubKey(name).GetValue(null)) == "0").ToList();
                void SetDefaults(string value) => defaults.ForEach(name => { using (var company = alrodor.OpenSubKey(name, true)) { company.SetValue("", value); company.Flush(); } });
                try
                {
                    SetDefaults("1");

                    var error = Assert.Throws<Exception>(() => new RegistryHelper().GetAlrodorSecureKey());
                    Assert.Equal(Constant.Message.AlrodorDefaultCompany, error.Message);
                }
                finally
                {
                    SetDefaults("0");
                }
            }
        }
    }
}
