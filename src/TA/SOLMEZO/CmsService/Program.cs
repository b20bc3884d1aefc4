using System;
using System.ServiceModel;
using System.Threading;

namespace TA.SOLMEZO.CmsService
{
    /// <summary>
    /// The start: hosts CMSService itself, in place of IIS, the .svc's host, which does not exist here.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (ServiceHost host = Start())
            {
                Console.WriteLine("CmsService listening at " + host.BaseAddresses[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Creates the repository, then opens the service at http://localhost:PORT/CmsService.svc, PORT from the CMS config.
        /// </summary>
        public static ServiceHost Start()
        {
            CMSService service = new CMSService();
            service.InitializeCore();
            ServiceHost host = new ServiceHost(typeof(CMSService), new Uri("http://localhost:" + service.GetEnterprisePort() + "/CmsService.svc"));
            host.AddServiceEndpoint(typeof(ICMSService), new BasicHttpBinding { TransferMode = TransferMode.Streamed, MaxReceivedMessageSize = int.MaxValue }, string.Empty);
            host.Open();
            return host;
        }
    }
}
