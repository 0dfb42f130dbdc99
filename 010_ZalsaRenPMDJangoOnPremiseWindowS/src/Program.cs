using System.ServiceProcess;

namespace ZalsaRen.PM.DJango.OnPremiseWindowService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Hands control to the Service Control Manager; Main returns only after the service
            // stops.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new AlrodorGOService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
