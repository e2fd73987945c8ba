using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal net.tcp hacia el servicio valueB del servidor de aplicaciones valueA (host:puerto)
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(String valueA, String valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            TiposConocidos.Aplicar(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
