/*
 * Installs the service; the designer code runs it as LocalSystem under the name AlrodorGOService.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using log4net;
using log4net.Config;

namespace ZalsaRen.PM.DJango.OnPremiseWindowService
{
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
