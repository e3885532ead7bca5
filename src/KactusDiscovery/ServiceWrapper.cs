using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a client channel for contract T to the application server at
    /// net.tcp://{server}:{port}/{T's name}. net.tcp because the contract requires sessions.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", server, port, typeof(T).Name));
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
