// Stand-in for Microsoft.ServiceBus.TransportClientEndpointBehavior and TokenProvider, the relay's
// credentials (the library is not served here). No relay is reached from this machine, so the shared
// access signature is kept and not sent anywhere.
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Microsoft.ServiceBus
{
    public class TokenProvider
    {
        private TokenProvider(string keyName, string sharedAccessKey)
        {
            KeyName = keyName;
            SharedAccessKey = sharedAccessKey;
        }

        internal string KeyName { get; private set; }

        internal string SharedAccessKey { get; private set; }

        public static TokenProvider CreateSharedAccessSignatureTokenProvider(string keyName, string sharedAccessKey)
        {
            return new TokenProvider(keyName, sharedAccessKey);
        }
    }

    public class TransportClientEndpointBehavior : IEndpointBehavior
    {
        public TokenProvider TokenProvider { get; set; }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
