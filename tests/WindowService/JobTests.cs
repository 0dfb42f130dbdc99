using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Tests.AlrodorGo;
using Xunit;
using ZalsaRen.PM.DJango.Contracts;
using static Tests.Service.ServiceFirm;

namespace Tests.WindowService
{
    /// <summary>
    /// P2: the 010 service run by mono-service from its own output folder (its app.config: local endpoint
    /// net.tcp://127.0.0.1:9360/AlrodorGo, relay base sb://127.0.0.1:9361/, Interval 5 s), with the test firm's
    /// RegURL set by each test and restored after it.
    /// </summary>
    public class JobTests
    {
        static readonly string ServiceDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../010_ZalsaRenPMDJangoOnPremiseWindowS/bin/Debug"));

        [Fact]
        public void P2_ServiceServesLocallyAndOnTheRelayAndFollowsANewRegisteredUrl()
        {
            SeedUser(700, "pass700");
            var saved = TestFirm.SaveSysParams("RegURL");
            SetRegUrl("w10firm");
            var lockFile = Path.Combine(Path.GetTempPath(), "alrodorgo-test-" + Guid.NewGuid() + ".lock");
            var service = Start(lockFile);
            try
            {
                var local = GetVersion(new NetTcpBinding(), "net.tcp://127.0.0.1:9360/AlrodorGo");
                var relay = GetVersion(RelayBinding(), "sb://127.0.0.1:9361/w10firm");
                SetRegUrl("w10new");
                var added = GetVersion(RelayBinding(), "sb://127.0.0.1:9361/w10new");
                Process.Start("kill", service.Id.ToString()).WaitForExit();

                Assert.Equal(new[] { "1.0", "1.0", "1.0" }, new[] { local.CurrentVersion, relay.CurrentVersion, added.CurrentVersion });
                Assert.True(service.WaitForExit(30000));
                Assert.Equal(0, service.ExitCode);
            }
            finally
            {
                Stop(service, lockFile, saved);
            }
        }

        [Fact]
        public void P2_ServiceDoesNotStartWithoutARegisteredUrl()
        {
            var saved = TestFirm.SaveSysParams("RegURL");
            TestFirm.RestoreSysParams(new List<object[]> { new object[] { "RegURL" } });
            var lockFile = Path.Combine(Path.GetTempPath(), "alrodorgo-test-" + Guid.NewGuid() + ".lock");
            var service = Start(lockFile);
            try
            {
                Assert.True(service.WaitForExit(30000));
                Assert.NotEqual(0, service.ExitCode);
            }
            finally
            {
                Stop(service, lockFile, saved);
            }
        }

        static void SetRegUrl(string url) => TestFirm.RestoreSysParams(new List<object[]> { new object[] { "RegURL", 0, url } });

        static Microsoft.ServiceBus.NetTcpRelayBinding RelayBinding() =>
            new Microsoft.ServiceBus.NetTcpRelayBinding(Microsoft.ServiceBus.EndToEndSecurityMode.Transport, Microsoft.ServiceBus.RelayClientAuthenticationType.RelayAccessToken);

        /// <summary>mono-service in the foreground (--no-daemon), so this process is the service itself.</summary>
        static Process Start(string lockFile)
        {
            var start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " -d:" + ServiceDir + " ZalsaRen.PM.DJango.OnPremiseWindowService.exe") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(start);
        }

        static void Stop(Process service, string lockFile, List<object[]> saved)
        {
            if (!service.HasExited)
                service.Kill();
            File.Delete(lockFile);
            TestFirm.RestoreSysParams(saved);
        }

        /// <summary>
        /// GetVersion at this address, retried until it answers (the host may still be opening), 60 s at most. Mono's
        /// WCF client makes a transaction of its own the thread's ambient one when it makes a channel; the test's later
        /// SQL would enlist in it and never commit, so it is cleared.
        /// </summary>
        static VersionInfo GetVersion(System.ServiceModel.Channels.Binding binding, string address)
        {
            binding.OpenTimeout = binding.SendTimeout = TimeSpan.FromSeconds(5);
            var until = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                try
                {
                    return new ChannelFactory<IMobilityDataService>(binding, address).CreateChannel().GetVersion(Request(Email(700), "", "{}"));
                }
                catch (Exception e) when ((e is CommunicationException || e is TimeoutException || e is SocketException) && DateTime.UtcNow < until)
                {
                    Thread.Sleep(500);
                }
                finally
                {
                    System.Transactions.Transaction.Current = null;
                }
            }
        }
    }
}
