namespace DotNetService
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
            this.DotNetServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.DotNetServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // DotNetServiceProcessInstaller
            // 
            this.DotNetServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalService;
            this.DotNetServiceProcessInstaller.Password = null;
            this.DotNetServiceProcessInstaller.Username = null;
            // 
            // DotNetServiceInstaller
            // 
            this.DotNetServiceInstaller.Description = "DotNetService";
            this.DotNetServiceInstaller.DisplayName = "DotNetService";
            this.DotNetServiceInstaller.ServiceName = "DotNetService";
            this.DotNetServiceInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.DotNetServiceInstaller_AfterInstall);
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.DotNetServiceProcessInstaller,
            this.DotNetServiceInstaller});
        }

        #endregion

        private System.ServiceProcess.ServiceProcessInstaller DotNetServiceProcessInstaller;
        private System.ServiceProcess.ServiceInstaller DotNetServiceInstaller;
    }
}
