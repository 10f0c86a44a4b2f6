/*
 * Hosts small WCF services on loopback TCP through NetTcpBinding with SecurityMode.None and drives
 * them with RallatoTCPProxy and RallatoTCPDuplexProxy. A proxy is built from address, port and
 * endpoint name, is usable only after CreateProxy, and in the duplex case carries a callback
 * object that the service calls back on. Each test opens its host first, calls through the proxy,
 * and closes the host in finally.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Rallato.Shared.Nondb;
using Xunit;

namespace Rallato.Tests
{
    [ServiceContract]
    public interface ICalculator
    {
        [OperationContract]
        int Add(int a, int b);
    }

    public interface IPongCallback
    {
        /// <summary>
        /// One-way, so the service's Pong call returns without waiting for the client.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Pong(string text);
    }

    [ServiceContract(CallbackContract = typeof(IPongCallback))]
    public interface IPinger
    {
        [OperationContract(IsOneWay = true)]
        void Ping(string text);
    }

    public class Calculator : ICalculator
    {
        public int Add(int a, int b) { return a + b; }
    }

    public class Pinger : IPinger
    {
        public void Ping(string text)
        {
            // The callback channel comes from the current call's context, so Pong goes to the
            // client that sent this Ping.
            OperationContext.Current.GetCallbackChannel<IPongCallback>().Pong("pong " + text);
        }
    }

    /// <summary>
    /// With UseSynchronizationContext false, callbacks run on a pool thread, so Pong can arrive
    /// while the test thread is blocked in WaitOne.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class PongReceiver : IPongCallback
    {
        public string Received;
        /// <summary>
        /// Set by Pong so the test can wait for the callback instead of polling Received.
        /// </summary>
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public void Pong(string text)
        {
            Received = text;
            Done.Set();
        }
    }

    public class TcpProxyTests
    {
        /// <summary>
        /// The host is opened before it is returned so clients can connect at once; the caller must
        /// close it.
        /// </summary>
        private static ServiceHost Host(Type service, Type contract, int port, string address)
        {
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/" + address);
            host.Open();
            return host;
        }

        [Fact]
        public void ProxyCallsAServiceOnThisMachine()
        {
            // Each test has its own port, 18731 here and 18732 below, so two open hosts never
            // compete for one.
            ServiceHost host = Host(typeof(Calculator), typeof(ICalculator), 18731, "calc");
            try
            {
                RallatoTCPProxy<ICalculator> proxy = new RallatoTCPProxy<ICalculator>("127.0.0.1", 18731, "calc");
                // Constructing the proxy opens no channel; ProxyIsValid becomes true only after
                // CreateProxy and false again after CloseProxy.
                Assert.False(proxy.ProxyIsValid);
                proxy.CreateProxy();
                Assert.True(proxy.ProxyIsValid);
                Assert.Equal(5, proxy.Proxy.Add(2, 3));
                proxy.CloseProxy();
                Assert.False(proxy.ProxyIsValid);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void DuplexProxyIsCalledBack()
        {
            ServiceHost host = Host(typeof(Pinger), typeof(IPinger), 18732, "ping");
            try
            {
                PongReceiver receiver = new PongReceiver();
                RallatoTCPDuplexProxy<IPinger> proxy = new RallatoTCPDuplexProxy<IPinger>("127.0.0.1", 18732, "ping", receiver);
                proxy.CreateProxy();
                Assert.True(proxy.ProxyIsValid);
                proxy.Proxy.Ping("hello");
                // The wait is capped at 20 seconds so a lost callback fails the test instead of
                // hanging it.
                Assert.True(receiver.Done.WaitOne(TimeSpan.FromSeconds(20)));
                Assert.Equal("pong hello", receiver.Received);
                // Mono's closing handshake of a duplex session hangs, so the channel is aborted.
                ((ICommunicationObject)proxy.Proxy).Abort();
            }
            finally
            {
                host.Close();
            }
        }
    }
}
