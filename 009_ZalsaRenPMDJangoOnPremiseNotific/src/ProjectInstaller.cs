/*
 * Lets install tooling register the service to run as LocalSystem, using installers built in
 * InitializeComponent.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
