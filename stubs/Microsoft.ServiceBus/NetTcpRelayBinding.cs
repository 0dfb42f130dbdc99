// Stand-in for Microsoft.ServiceBus.NetTcpRelayBinding, the Azure relay binding (the library is not served here).
// No relay can be reached from this machine: an endpoint on this binding listens itself, over plain TCP
// with WCF's binary framing, at the host and port of its sb:// address (for example sb://127.0.0.1:9351/firm),
// and a client on the same binding calls it there.
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;

namespace Microsoft.ServiceBus
{
    public enum EndToEndSecurityMode
    {
        Transport
    }

    public enum RelayClientAuthenticationType
    {
        RelayAccessToken
    }

    public class NetTcpRelayBinding : Binding
    {
        private readonly NetTcpBinding _tcp = new NetTcpBinding(SecurityMode.None);

        public NetTcpRelayBinding(EndToEndSecurityMode securityMode, RelayClientAuthenticationType relayClientAuthenticationType)
        {
        }

        public long MaxReceivedMessageSize
        {
            get { return _tcp.MaxReceivedMessageSize; }
            set { _tcp.MaxReceivedMessageSize = value; }
        }

        public int MaxBufferSize
        {
            get { return _tcp.MaxBufferSize; }
            set { _tcp.MaxBufferSize = value; }
        }

        public long MaxBufferPoolSize
        {
            get { return _tcp.MaxBufferPoolSize; }
            set { _tcp.MaxBufferPoolSize = value; }
        }

        public TransferMode TransferMode
        {
            get { return _tcp.TransferMode; }
            set { _tcp.TransferMode = value; }
        }

        public XmlDictionaryReaderQuotas ReaderQuotas
        {
            get { return _tcp.ReaderQuotas; }
        }

        public override string Scheme
        {
            get { return RelayTransportBindingElement.RelayScheme; }
        }

        /// <summary>
        /// The elements of a plain NetTcpBinding, its TCP transport answering to the sb scheme.
        /// </summary>
        public override BindingElementCollection CreateBindingElements()
        {
            _tcp.SendTimeout = SendTimeout;
            _tcp.ReceiveTimeout = ReceiveTimeout;
            var elements = _tcp.CreateBindingElements();
            var tcpTransport = elements.Find<TcpTransportBindingElement>();
            elements[elements.IndexOf(tcpTransport)] = new RelayTransportBindingElement(tcpTransport);
            return elements;
        }

        private class RelayTransportBindingElement : TcpTransportBindingElement
        {
            public const string RelayScheme = "sb";

            public RelayTransportBindingElement(TcpTransportBindingElement other)
                : base(other)
            {
            }

            public override string Scheme
            {
                get { return RelayScheme; }
            }

            public override BindingElement Clone()
            {
                return new RelayTransportBindingElement(this);
            }
        }
    }
}
