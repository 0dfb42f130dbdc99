/*
 * Runs as a Windows service that hosts one WCF service type, exposing it through a plain TCP
 * endpoint and through relay endpoints, one for each registered URL. OnStart builds the host
 * through AddServiceEndPoints, opens it and starts a timer. On each tick the timer compares the
 * registered URLs with the host's endpoint paths and rebuilds the host when a URL has no endpoint.
 * A fault on the host aborts it and builds a fresh host the same way. The serviceHost field is the
 * shared state: OnStop closes it and sets it to null, after which later ticks do nothing.
 */
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using ZalsaRen.PM.DJango.Security;
using Microsoft.ServiceBus;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Timers;
using log4net;
using log4net.Config;

namespace ZalsaRen.PM.DJango.OnPremiseWindowService
{
    public class AlrodorGOService : ServiceBase
    {
        private System.ComponentModel.IContainer components;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Replaced rather than reused whenever endpoints change or the host faults, since a
        /// ServiceHost cannot take new endpoints once opened; null means stopped.
        /// </summary>
        public ServiceHost serviceHost = null;
        /// <summary>
        /// A System.Timers.Timer, so ticks run on a thread-pool thread, apart from the service's
        /// start and stop calls.
        /// </summary>
        Timer timer = new Timer();

        public AlrodorGOService()
        {
            // Loads log4net settings from the folder of the executing assembly, not the current
            // directory, which for a Windows service is not the install folder.
            XmlConfigurator.Configure(new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "log4net.config")));
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Closes any host left from an earlier start before it is replaced.
                if (serviceHost != null)
                {
                    serviceHost.Close();
                }

                // Create the ServiceHost.
                serviceHost = new ServiceHost(typeof(OnPremise.Alrodor.Service.MobilityDataService), new Uri[0]);
                // The host has no base addresses, so each endpoint needs the absolute address
                // AddServiceEndPoints gives it; an empty URL list makes that method throw before
                // Open.
                var regURLList = CommonHelper.GetAllRegisteredURL();
                AddServiceEndPoints(regURLList);

                // Subscribed before Open so that a fault from then on starts the rebuild handler.
                serviceHost.Faulted += ServiceHost_Faulted;
                serviceHost.Open();

                timer.Elapsed += new ElapsedEventHandler(OnElapsedTime);
                // The Interval setting is in seconds; for example "30" gives 30 * 1000 = 30000 ms
                // between checks, and a non-numeric value throws into the catch below.
                timer.Interval = Convert.ToDouble(Utility.GetAppSetting("Interval")) * 1000;
                timer.Enabled = true;
            }
            catch (Exception e)
            {
                // Logs the inner exception and rethrows, so the service controller reports the
                // start as failed.
                Logger.Error("Exception Details :   " + Convert.ToString(e.InnerException));
                throw;
            }
        }

        private void AddServiceEndPoints(IEnumerable<string> regURLList)
        {
            // A null or empty list goes to the else branch, which writes an event log entry and
            // throws.
            if (regURLList != null && regURLList.Any())
            {
                //SHARED ACCESS KEY AUTHENTICATION
                var binding = new NetTcpRelayBinding(EndToEndSecurityMode.Transport, RelayClientAuthenticationType.RelayAccessToken)
                {
                    SendTimeout = new TimeSpan(0, 10, 0),
                    ReceiveTimeout = new TimeSpan(0, 10, 0),
                    MaxReceivedMessageSize = Constants.MAX_MESSAGE_SIZE,
                    MaxBufferSize = Constants.MAX_MESSAGE_SIZE,
                    MaxBufferPoolSize = Constants.MAX_MESSAGE_SIZE,
                    TransferMode = TransferMode.Buffered,
                    ReaderQuotas =
                    {
                        MaxStringContentLength = Constants.MAX_STRING_CONTENT_LENGTH,
                        MaxDepth =  Constants.MAX_STRING_CONTENT_LENGTH,
                        MaxBytesPerRead = Constants.MAX_STRING_CONTENT_LENGTH,
                        MaxNameTableCharCount = Constants.MAX_STRING_CONTENT_LENGTH,
                        MaxArrayLength =  Constants.MAX_STRING_CONTENT_LENGTH
                    }
                };

                // The plain endpoint at the decrypted SBPremiseUrl uses a default NetTcpBinding,
                // not the relay binding configured above.
                serviceHost.AddServiceEndpoint(
                    typeof(IMobilityDataService),
                    new NetTcpBinding(),
                    Encryption.DecryptFromHex(Utility.GetAppSetting("SBPremiseUrl"), "<ENCRYPTION_KEY>"));

                foreach (var url in regURLList)
                {
                    // The registered URL is appended as is to the decrypted base address, so it
                    // becomes the endpoint path that OnElapsedTime later compares.
                    var endpointUrl = Encryption.DecryptFromHex(Utility.GetAppSetting("SBBaseUrl"), "<ENCRYPTION_KEY>") + url;
                    EventLog.WriteEntry(endpointUrl);

                    // Each relay endpoint gets its own shared access signature token provider,
                    // built from the decrypted key name and key settings.
                    serviceHost.AddServiceEndpoint(
                        typeof(IMobilityDataService),
                        binding,
                        endpointUrl).Behaviors.Add(new
                        TransportClientEndpointBehavior
                        {
                            TokenProvider = TokenProvider.CreateSharedAccessSignatureTokenProvider
                            (
                                Encryption.DecryptFromHex(Utility.GetAppSetting("SharedKeyName"), "<ENCRYPTION_KEY>"),
                                Encryption.DecryptFromHex(Utility.GetAppSetting("SharedAccessKey"), "<ENCRYPTION_KEY>")
                            )
                        });
                }

                ((ServiceBehaviorAttribute)serviceHost.Description.Behaviors[0]).MaxItemsInObjectGraph = Constants.MAX_MESSAGE_SIZE;
                // These timeouts bound Open and Close of this host, including the rebuilds after a
                // fault and on a timer tick.
                serviceHost.OpenTimeout = TimeSpan.FromMinutes(2);
                serviceHost.CloseTimeout = TimeSpan.FromMinutes(1);
            }
            else
            {
                EventLog.WriteEntry("SBPremiseUrl");
                throw new ArgumentException("Registered URL cannot be null or Empty");
            }
        }

        /// <summary>
        /// Uses Abort instead of Close because a faulted host cannot close gracefully; the handler
        /// is moved from the old host to the new one so only the live host starts rebuilds.
        /// </summary>
        private void ServiceHost_Faulted(object sender, EventArgs e)
        {
            serviceHost.Abort();
            serviceHost.Faulted -= ServiceHost_Faulted;
            serviceHost = new ServiceHost(typeof(OnPremise.Alrodor.Service.MobilityDataService), new Uri[0]);
            var regURLList = CommonHelper.GetAllRegisteredURL();
            AddServiceEndPoints(regURLList);
            serviceHost.Faulted += ServiceHost_Faulted;
            serviceHost.Open();
        }

        protected override void OnStop()
        {
            // Setting the field to null makes timer ticks skip the rebuild; the timer itself keeps
            // running.
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }
        }

        private void OnElapsedTime(object source, ElapsedEventArgs e)
        {
            if (serviceHost != null)
            {
                // Strips slashes from each endpoint path, so "/abc" becomes "abc" and matches a
                // registered URL.
                var regEndPoint = serviceHost.Description.Endpoints.OrderBy(a => a.ListenUri.AbsolutePath).Select(a => a.ListenUri.AbsolutePath.Replace("/", string.Empty)).ToList();
                var regURLList = CommonHelper.GetAllRegisteredURL().OrderBy(a => a).ToList();
                // Rebuilds only when some registered URL has no matching endpoint; a URL that was
                // removed does not start a rebuild. Also skipped while the host is still opening.
                if (regURLList.Except(regEndPoint).Any() && serviceHost.State != CommunicationState.Opening)
                {
                    serviceHost.Close();
                    serviceHost = new ServiceHost(typeof(OnPremise.Alrodor.Service.MobilityDataService), new Uri[0]);

                    AddServiceEndPoints(regURLList);
                    serviceHost.Open();
                }
            }
        }

        /// <summary>
        /// Releases only the designer container; the host is closed in OnStop.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "AlrodorGOService";
        }

        #endregion
    }
}
