/*
 * Registers the service to run as LocalSystem and start automatically; its ServiceName must equal
 * the one the InfluxDB service class sets, which InstallerRegistersTheServiceByItsName checks.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace InfluxDB
{
    /// <summary>
    /// Found by AssemblyInstaller in InfluxDB.exe when Program.InstallServer runs.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "InfluxDB", StartType = ServiceStartMode.Automatic });
        }
    }
}
