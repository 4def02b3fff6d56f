/*
 * Installs the service under LocalSystem with delayed automatic start, then rewrites the
 * designer's description through INIResource.ReplaceResourceString.
 */
using System.Configuration.Install;
using lorrevia.com.Bridge.Common;

namespace DTSUploadSRV
{
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
            this.serviceInstaller1.Description = INIResource.ReplaceResourceString(this.serviceInstaller1.Description);
        }
    }
}
