/*
 * Runs the notification service end to end. It writes a JSON data file for a Python API script,
 * turns the LDN schedule on through ControlRepository, and starts the script and then the service
 * under mono-service. It then polls the SMTP maildir and the LDNLastRunTime system parameter until
 * the service has mailed and recorded a run, using a run-unique address to tie the mail to this
 * run. The finally block stops both processes, restores the three saved parameters and deletes the
 * temporary files, whatever the outcome.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Tests.AlrodorGo;
using Xunit;
using ZalsaRen.AlrodorGo.DataAccess.Repositories;

namespace Tests.NotificationService
{
    /// <summary>P3: the 009 service under mono-service, on the test firm, with the mobility API stand-in and the SMTP server.</summary>
    public class JobTests
    {
        const string EveryMinute = "1200100000000000000000000000110000001439"; // daily, every minute 0:00-23:59

        [Fact]
        public void P3_ServiceMailsTheUsersWithLocalDraftsWhenTheScheduleComesDueAndStoresTheRunTime()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, root = Path.GetFullPath(Path.Combine(bin, "..", "..", ".."));
            // GetFileName of bin with its trailing separator trimmed gives the build's folder
            // name, so the service is taken from the matching folder under its own project's bin.
            // Without the trim it would return an empty string.
            string serviceDir = Path.Combine(root, "009_ZalsaRenPMDJangoOnPremiseNotific", "bin", Path.GetFileName(bin.TrimEnd('/', '\\')));
            const string exe = "ZalsaRen.PM.DJango.OnPremiseNotificationService.exe";
            // The port comes from the service's own exe.config, so the script listens where the
            // service will call.
            int apiPort = new Uri(ConfigurationManager.OpenExeConfiguration(Path.Combine(serviceDir, exe)).AppSettings.Settings["AlrodorGoAPIURL"].Value).Port;
            // The first eight hex characters of a GUID ("N" format has no hyphens) make the
            // address and file names unique. This keeps mail left in the maildir by earlier runs
            // from being picked up.
            string run = Guid.NewGuid().ToString("N").Substring(0, 8), partners = "ldn-" + run + "@firm.example";
            string dataFile = Path.Combine(Path.GetTempPath(), "mobility-api-" + run + ".json"), lockFile = dataFile + ".lock";
            var firm = TestFirm.Details;
            var saved = TestFirm.SaveSysParams("LDNIsActive", "LDNFrequency", "LDNLastRunTime");
            Process api = null, service = null;
            try
            {
                // LicenseCode must be at least seven characters, or Substring throws. Its first
                // four characters become CustomerNo and the next three SubAccountId. The two
                // recipients are separated by a semicolon here, and the port falls back to 2525
                // when SMTP_PORT is unset.
                File.WriteAllText(dataFile, $@"{{ ""TokenKey"": ""YOUR-TOKEN-KEY"", ""Firms"": [ {{
                    ""CustomerNo"": ""{firm.LicenseCode.Substring(0, 4)}"", ""SubAccountId"": ""{firm.LicenseCode.Substring(4, 3)}"", ""FirmName"": ""{firm.CustomerName}"",
                    ""SettingID"": 1, ""TenantID"": 1, ""FromEmailAddress"": ""alrodorgo@firm.example"", ""ToEmailAddress"": ""{partners}; office@firm.example"",
                    ""SMTPHost"": ""127.0.0.1"", ""Port"": {Environment.GetEnvironmentVariable("SMTP_PORT") ?? "2525"},
                    ""DraftNotifications"": [ {{ ""DraftID"": 1, ""TenantID"": 1, ""UserID"": ""LDN601"", ""Name"": ""Nia Notify"", ""Email"": ""nia@firm.example"", ""Time_DraftCount"": 3, ""Expense_DraftCount"": 1 }} ] }} ] }}");
                new ControlRepository(firm.ServerName, firm.DatabaseName).AddUpdateLDNSettings(true, EveryMinute);
                // This is the baseline for the later check that the service stored a newer run
                // time.
                var setAt = DateTime.Parse((string)TestFirm.Scalar("SELECT SpTxtValue FROM SysParam WHERE SpName = 'LDNLastRunTime'"));
                // its request log read off, not left to this process's stderr, where a write may block the answer
                api = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"{root}/stubs/MobilityApi/mobility_api.py {apiPort} {dataFile}") { UseShellExecute = false, RedirectStandardError = true });
                api.BeginErrorReadLine();
                // A refused connection throws SocketException, which counts as not yet listening.
                Assert.True(WaitFor(10, () => { try { new TcpClient("127.0.0.1", apiPort).Close(); return true; } catch (SocketException) { return false; } }));
                // --no-daemon keeps the service in the started process, so its Id can be signalled
                // at the end. MONO_IOMAP=all lets Mono resolve paths regardless of case and
                // separator style.
                var start = new ProcessStartInfo("mono-service", $"--no-daemon -l:{lockFile} {exe}") { WorkingDirectory = serviceDir, UseShellExecute = false };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                service = Process.Start(start);

                // the schedule comes due at the first whole minute after the service starts
                string maildir = Path.Combine(Environment.GetEnvironmentVariable("SMTP_MAILDIR") ?? "/tmp/alrodor-smtp", "new"), mail = null;
                // The 100 seconds cover the wait for the next whole minute plus sending. mail is
                // assigned inside the condition, so the matching file's text is kept for the
                // assertions.
                Assert.True(WaitFor(100, () => (mail = Directory.GetFiles(maildir).Select(File.ReadAllText).FirstOrDefault(m => m.Contains(partners))) != null),
                    "no mail; service log: " + ReadLog(serviceDir));
                Assert.True(WaitFor(10, () => DateTime.Parse((string)TestFirm.Scalar("SELECT SpTxtValue FROM SysParam WHERE SpName = 'LDNLastRunTime'")) > setAt));

                Assert.Contains("Subject: Users that have Local Draft Entries within AlrodorGo", mail);
                // The To header joins the recipients with a comma, though the data file separates
                // them with a semicolon.
                Assert.Contains($"To: {partners}, office@firm.example", mail);
                Assert.Contains("<tr><td>LDN601</td><td>Nia Notify</td><td>nia@firm.example</td><td>3</td><td>1</td></tr>", mail);
            }
            finally
            {
                if (service != null)
                {
                    // SIGTERM through kill lets mono-service stop the service; it is killed only
                    // if still running after 15 seconds.
                    Process.Start("kill", "-TERM " + service.Id).WaitForExit();
                    if (!service.WaitForExit(15000))
                        service.Kill();
                }
                if (api != null && !api.HasExited)
                    api.Kill();
                TestFirm.RestoreSysParams(saved);
                // File.Delete does not throw for a missing file, so cleanup also works after an
                // early failure.
                File.Delete(dataFile);
                File.Delete(lockFile);
            }
        }

        /// <summary>
        /// Checks every half second until the deadline and once more after it, so a condition that
        /// turns true during the last sleep still passes. For 10 seconds that is about twenty
        /// checks.
        /// </summary>
        static bool WaitFor(int seconds, Func<bool> condition)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(500))
                if (condition())
                    return true;
            return condition();
        }

        /// <summary>
        /// Returns the last 20 lines of the service log in their original order, or "(none)", for
        /// the failure message.
        /// </summary>
        static string ReadLog(string serviceDir)
        {
            string log = Path.Combine(serviceDir, "logs", "NotificationService.log");
            return File.Exists(log) ? string.Join("\n", File.ReadLines(log).Reverse().Take(20).Reverse()) : "(none)";
        }
    }
}
