/********************************************
 Gap Liquidacion de Sueldos
 Canal al servidor de aplicaciones
********************************************/
namespace KactusDiscovery
{
    #region Using

    using System.ServiceModel;

    #endregion

    /// <summary>
    /// Makes the net.tcp channel of the contract T to the application server at host and port,
    /// at the address named after the contract.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
