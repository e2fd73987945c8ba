using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal net.tcp hacia el servicio del servidor de aplicaciones (servidor es host:puerto)
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(String servidor, String servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            // Must run before CreateChannel, which opens the factory and fixes its behaviors.
            TiposConocidos.Aplicar(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
