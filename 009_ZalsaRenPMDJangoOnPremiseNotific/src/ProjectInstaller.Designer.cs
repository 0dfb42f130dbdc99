namespace ZalsaRen.PM.DJango.OnPremiseNotificationService
{
    partial class ProjectInstaller
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {           
            this.serviceProcessInstallerAlrodorGoLDN = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstallerAlrodorGoLDN = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstallerAlrodorGoLDN.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstallerAlrodorGoLDN.Password = null;
            this.serviceProcessInstallerAlrodorGoLDN.Username = null;            
            // 
            // serviceInstaller1
            // 
            this.serviceInstallerAlrodorGoLDN.ServiceName = "JURISGONotificationService";
            
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstallerAlrodorGoLDN,
            this.serviceInstallerAlrodorGoLDN});
        } 
        
        #endregion

        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstallerAlrodorGoLDN;
        private System.ServiceProcess.ServiceInstaller serviceInstallerAlrodorGoLDN;
    }
}
