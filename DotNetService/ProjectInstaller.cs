/*
 * Install tools pick up this class through RunInstaller(true), and its designer part registers the
 * service to run as LocalService.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace DotNetService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            // Keep the installed name "DotNetService" matching the ServiceName set in
            // DotNetCustomService.
            InitializeComponent();
        }

        private void DotNetServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {

        }
    }
}
