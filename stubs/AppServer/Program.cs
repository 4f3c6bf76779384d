// Stand-in: starts the in-memory application server of KGnTipccWCF.cs on net.tcp.
using System;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KGnTipccBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// A host of the stand-in service at the address (net.tcp://host:port/name), not yet opened.
        /// </summary>
        public static ServiceHost CrearHost(string direccion)
        {
            ServiceHost host = new ServiceHost(typeof(KGnTipccWCF));
            KnownTypesOperationBehavior.Aplicar(host.AddServiceEndpoint(typeof(IKGnTipccWCF), new NetTcpBinding(SecurityMode.None), direccion).Contract);
            return host;
        }

        public static void Main(string[] args)
        {
            string direccion = args.Length > 0 ? args[0] : "net.tcp://localhost:8523/KGnTipcc";
            ServiceHost host = CrearHost(direccion);
            host.Open();
            Console.WriteLine("AppServer escuchando en " + direccion);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
