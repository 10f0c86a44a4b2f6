/*
 * Wraps a WCF net.tcp channel factory for a service contract T, in a plain form and a duplex form.
 * The constructor builds the binding and endpoint and turns any failure into a flag. CreateProxy
 * then creates one channel from the factory, Proxy hands it out, and CloseProxy closes or aborts
 * it and clears the field so CreateProxy can make a fresh one. Failures are swallowed rather than
 * thrown, so callers need to call CreateProxy after construction and check ProxyIsValid before
 * using Proxy.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Rallato.Shared.Nondb
{
    public class RallatoTCPProxy<T>
    {
        T m_Proxy = default(T);
        ChannelFactory<T> m_ChannelFactory = null;
        /// <summary>
        /// Set only when the factory was built; while it is false, CreateProxy does nothing and
        /// ProxyIsValid stays false.
        /// </summary>
        bool m_SuccessfulCreation = false;

        public RallatoTCPProxy(string server, int port, string address)
        {
            try
            {
                NetTcpBinding tcpBinding = new NetTcpBinding();
                tcpBinding.MaxReceivedMessageSize = 500000;
                // In buffered transfer mode WCF requires MaxBufferSize to equal
                // MaxReceivedMessageSize, so these 500000-byte limits have to change together.
                tcpBinding.MaxBufferSize = 500000;
                tcpBinding.MaxBufferPoolSize = 500000;
                tcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                tcpBinding.Security.Mode = SecurityMode.None;
                m_ChannelFactory = new ChannelFactory<T>(tcpBinding, new EndpointAddress("net.tcp://" + server + ":" + port + "/" + address));
                m_SuccessfulCreation = true;
            }
            catch
            {
                m_SuccessfulCreation = false;
            }
        }
        public void CreateProxy()
        {
            try
            {
                // A channel already held is kept, so repeated calls reuse it; if CreateChannel
                // throws, m_Proxy stays null and ProxyIsValid stays false.
                if (m_Proxy == null && m_SuccessfulCreation)
                {
                    m_Proxy = m_ChannelFactory.CreateChannel();
                }
            }
            catch
            { }
        }

        public T Proxy
        {
            get { return m_Proxy; }
        }
        public void CloseProxy()
        {
            if (m_Proxy != null)
            {
                // A faulted channel cannot be closed, only aborted.
                if (((m_Proxy as IChannel)).State == CommunicationState.Faulted)
                    ((m_Proxy as IChannel)).Abort();
                else
                    ((m_Proxy as IChannel)).Close();
            }
            // Reset after the close or abort so the next CreateProxy call builds a new channel.
            m_Proxy = default(T);
        }

        public bool ProxyIsValid
        {
            get
            {
                if (m_SuccessfulCreation == false)
                {
                    return false;
                }
                // False after CloseProxy until CreateProxy succeeds again.
                if (m_Proxy == null)
                {
                    return false;
                }
                return true;
            }
        }
    }

    public class RallatoTCPDuplexProxy<T>
    {
        T m_Proxy = default(T);
        DuplexChannelFactory<T> m_ChannelFactory = null;
        bool m_SuccessfulCreation = false;

        public RallatoTCPDuplexProxy(string server, int port, string address, object callbackobj)
        {
            try
            {
                NetTcpBinding tcpBinding = new NetTcpBinding();
                tcpBinding.MaxReceivedMessageSize = 500000;
                tcpBinding.MaxBufferSize = 500000;
                tcpBinding.MaxBufferPoolSize = 500000;
                tcpBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                tcpBinding.Security.Mode = SecurityMode.None;
                // The callback object receives the calls the service sends back over the same
                // duplex channel.
                m_ChannelFactory = new DuplexChannelFactory<T>(callbackobj, tcpBinding, new EndpointAddress("net.tcp://" + server + ":" + port + "/" + address));
                m_SuccessfulCreation = true;
            }
            catch
            {
                m_SuccessfulCreation = false;
            }
        }
        public void CreateProxy()
        {
            try
            {
                if (m_Proxy == null && m_SuccessfulCreation)
                {
                    m_Proxy = m_ChannelFactory.CreateChannel();
                }
            }
            catch
            { }
        }

        public T Proxy
        {
            get { return m_Proxy; }
        }
        public void CloseProxy()
        {
            if (m_Proxy != null)
            {
                // A faulted channel cannot be closed, only aborted.
                if (((m_Proxy as IChannel)).State == CommunicationState.Faulted)
                    ((m_Proxy as IChannel)).Abort();
                else
                    ((m_Proxy as IChannel)).Close();
            }
            m_Proxy = default(T);
        }

        public bool ProxyIsValid
        {
            get
            {
                if (m_SuccessfulCreation == false)
                {
                    return false;
                }
                if (m_Proxy == null)
                {
                    return false;
                }
                return true;
            }
        }
    }

}
