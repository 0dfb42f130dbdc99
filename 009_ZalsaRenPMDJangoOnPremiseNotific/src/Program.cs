using System.ServiceProcess;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Blocks until the service stops; starting the executable outside the service
            // controller fails here.
            ServiceBase.Run(new ServiceBase[] { new AlrodorGoNotificationService() });
        }
    }
}
