using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a sessioned net.tcp channel of the contract T at
    /// net.tcp://{host}:{port}/{name of T} on the application server.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Channel of the contract, opened on its first call.
        /// </summary>
        public T Channel { get; private set; }

        /// <param name="pStHost">Host name of the application server</param>
        /// <param name="pStPort">Port of the application server</param>
        public ServiceWrapper(string pStHost, string pStPort)
        {
            ChannelFactory<T> lFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pStHost + ":" + pStPort + "/" + typeof(T).Name));
            Channel = lFactory.CreateChannel();
        }
    }
}
