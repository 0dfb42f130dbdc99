/*
 * Hosts MobilityDataService in a console process through WCF, with one plain net.tcp endpoint at a
 * decrypted premise address and one Azure Service Bus relay endpoint for each registered relative
 * address under a decrypted base address. Relay endpoints authenticate with a shared access
 * signature built from decrypted settings. Fault details are switched off and size limits are
 * raised, and the host stays open, printing its endpoints, until Enter is pressed; any setup
 * exception is printed instead.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.Security;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // The window is shrunk before the buffer because a buffer smaller than the window
                // is rejected; a console that cannot show 100 by 25 throws here and ends in the
                // catch.
                Console.WindowWidth = 100;
                Console.BufferWidth = 100;
                Console.WindowHeight = 25;
                Console.BufferHeight = 25;

                string seperator = new string('-', 99);

                var host = new ServiceHost(typeof(MobilityDataService));
                // An empty sequence leaves the premise endpoint as the only one.
                IEnumerable<string> relativeAddress = CommonHelper.GetAllRegisteredURL();

                //End point for the strong URL
                Microsoft.ServiceBus.NetTcpRelayBinding netTcpRelayBindingForPremise = new Microsoft.ServiceBus.NetTcpRelayBinding(Microsoft.ServiceBus.EndToEndSecurityMode.Transport, Microsoft.ServiceBus.RelayClientAuthenticationType.RelayAccessToken);
                netTcpRelayBindingForPremise.SendTimeout = new TimeSpan(0, 10, 0); ;
                netTcpRelayBindingForPremise.ReceiveTimeout = new TimeSpan(0, 10, 0); ;
                // In buffered transfer mode WCF requires MaxBufferSize to equal
                // MaxReceivedMessageSize, so both use the same constant.
                netTcpRelayBindingForPremise.MaxReceivedMessageSize = Constants.MAX_MESSAGE_SIZE;
                netTcpRelayBindingForPremise.MaxBufferSize = Constants.MAX_MESSAGE_SIZE;
                netTcpRelayBindingForPremise.MaxBufferPoolSize = Constants.MAX_MESSAGE_SIZE;
                netTcpRelayBindingForPremise.TransferMode = TransferMode.Buffered;
                // MaxDepth also takes the string-length constant, so the allowed nesting depth
                // equals that number.
                netTcpRelayBindingForPremise.ReaderQuotas.MaxStringContentLength = Constants.MAX_STRING_CONTENT_LENGTH;
                netTcpRelayBindingForPremise.ReaderQuotas.MaxDepth = Constants.MAX_STRING_CONTENT_LENGTH;
                netTcpRelayBindingForPremise.ReaderQuotas.MaxBytesPerRead = Constants.MAX_STRING_CONTENT_LENGTH;
                netTcpRelayBindingForPremise.ReaderQuotas.MaxNameTableCharCount = Constants.MAX_STRING_CONTENT_LENGTH;
                netTcpRelayBindingForPremise.ReaderQuotas.MaxArrayLength = Constants.MAX_STRING_CONTENT_LENGTH;
                // This endpoint gets a default NetTcpBinding, not the relay binding configured
                // above, so those timeouts, sizes and quotas do not apply to it.
                host.AddServiceEndpoint(typeof(IMobilityDataService), new NetTcpBinding(), Encryption.DecryptFromHex(Utility.GetAppSetting("SBPremiseUrl"), "<SECRET_KEY>"));

                //Other regions as the service can be hosted in multiple region for performance purpose.
                //End point for other base URLS
                foreach (var item in relativeAddress)
                {
                    //Decrypt Azure Service Bus URL
                    var endpoint =  Encryption.DecryptFromHex(Utility.GetAppSetting("SBBaseUrl"), "<SECRET_KEY>") + item;
                    // The relative address is appended to the decrypted base with no separator
                    // added, so the two must already join into a valid URI; each endpoint gets its
                    // own token provider.
                    host.AddServiceEndpoint(typeof(IMobilityDataService), netTcpRelayBindingForPremise, endpoint)
                        .Behaviors.Add(new Microsoft.ServiceBus.TransportClientEndpointBehavior()
                        {
                            //Decrypt Azure Service Bus Secret
                            TokenProvider =
                            Microsoft.ServiceBus.TokenProvider.CreateSharedAccessSignatureTokenProvider(Encryption.DecryptFromHex(Utility.GetAppSetting("SharedKeyName"), "<SECRET_KEY>"),
                            Encryption.DecryptFromHex(Utility.GetAppSetting("SharedAccessKey"), "<SECRET_KEY>"))
                        });
                }

                // Configure exception details to be kept out of errors returned to clients
                ServiceDebugBehavior debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
                if (debug == null)
                {
                    host.Description.Behaviors.Add(
                         new ServiceDebugBehavior { IncludeExceptionDetailInFaults = false });
                }
                else
                {
                    // make sure setting is turned OFF
                    debug.IncludeExceptionDetailInFaults = false;
                }

                // Set Max Object and string sizes.
                ((ServiceBehaviorAttribute)host.Description.Behaviors[0]).MaxItemsInObjectGraph = Constants.MAX_MESSAGE_SIZE;

                // Open must finish within two minutes across all endpoints, relay connections
                // included, or it throws into the catch.
                host.OpenTimeout = TimeSpan.FromMinutes(2);
                host.CloseTimeout = TimeSpan.FromMinutes(1);

                host.Open();

                Console.WriteLine("The service exposes the following endpoints:");
                Console.WriteLine(seperator);

                int i = 1;
                foreach (var endpoint in host.Description.Endpoints)
                {
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.Write("[{0}] ", i++);
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Console.Write("{0}: ", endpoint.Name);
                    Console.ResetColor();
                    Console.WriteLine(endpoint.Address.Uri.AbsoluteUri);
                }

                Console.WriteLine(seperator);
                Console.WriteLine("Press [Enter] to exit");

                Console.WriteLine(seperator);
                // Main blocks here while WCF serves calls on other threads; pressing Enter closes
                // the host and ends the process.
                Console.ReadLine();

                host.Close();
            }
            catch (Exception ex)
            {
                // Only the message is printed, so bad settings or a failed decryption show up here
                // as a single line.
                Console.WriteLine(ex.Message);
                Console.WriteLine("Press [Enter] to exit");
                Console.ReadLine();
            }
        }
    }
}
