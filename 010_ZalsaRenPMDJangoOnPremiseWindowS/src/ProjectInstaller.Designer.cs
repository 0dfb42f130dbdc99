namespace ZalsaRen.PM.DJango.OnPremiseWindowService
{
    partial class ProjectInstaller
    {
        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstallerAlrodorMobile;
        private System.ServiceProcess.ServiceInstaller serviceInstallerAlrodorGo;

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
            this.serviceProcessInstallerAlrodorMobile = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstallerAlrodorGo = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstallerAlrodorMobile
            // 
            this.serviceProcessInstallerAlrodorMobile.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstallerAlrodorMobile.Password = null;
            this.serviceProcessInstallerAlrodorMobile.Username = null;
            // 
            // serviceInstallerAlrodorGo
            // 
            this.serviceInstallerAlrodorGo.ServiceName = "AlrodorGOService";
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstallerAlrodorMobile,
            this.serviceInstallerAlrodorGo});

        }
        #endregion
    }
}
