/*
 * Runs a Windows service host: it loads log4net settings, then either installs or uninstalls this
 * executable as a service when given a -install or -uninstall argument, or otherwise hands an
 * InfluxDB service instance to the service control manager. Installation wraps the assembly in a
 * transacted installer, and errors raised while installing or uninstalling are caught and written
 * to the debug logger.
 */
using log4net;
using log4net.Config;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

namespace InfluxDB
{
    static class Program 
    {
        static readonly ILog d_logger = LogManager.GetLogger("Debug");

        /// <summary>
        /// 该应用程序的主入口点。
        /// </summary>
        /// <param name="Args"></param>
        static void Main(string[] Args)
        {
            // Logging is set up before argument handling so the install messages are recorded, and
            // the config path uses the base directory, which for a service need not match the
            // current directory.
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));

            if (Args != null && Args.Length > 0)
            {
                foreach (var item in Args)
                {
                    // Matching ignores case, other arguments are skipped, and the first install
                    // switch returns before any service runs, so "-Install -UnInstall" only
                    // installs.
                    switch (item.ToUpper())
                    {
                        case "-INSTALL":
                            d_logger.Debug("Install Windwos Services");
                            InstallServer(Process.GetCurrentProcess().MainModule.FileName);
                            return;
                        case "-UNINSTALL":
                            d_logger.Debug("UnInstall Windwos Services");
                            InstallServer(Process.GetCurrentProcess().MainModule.FileName, false);
                            return;
                    }
                }
            }

            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new InfluxDB()
            };
            ServiceBase.Run(ServicesToRun);
        }

        /// <summary>
        /// 安装服务
        /// </summary>
        /// <param name="AssemblyFile"></param>
        /// <param name="Install"></param>
        public static void InstallServer(string AssemblyFile, bool Install = true)
        {
            TransactedInstaller StartInstall = new TransactedInstaller();
            List<string> StartParam = new List<string>();

            Assembly StartAssembly = null;

            // A string holding Version, Culture and PublicKeyToken is treated as a full assembly
            // display name; anything else, such as the file path Main passes, is loaded as a file.
            if (AssemblyFile.Contains("Version") && AssemblyFile.Contains("Culture") && AssemblyFile.Contains("PublicKeyToken"))
            {
                StartAssembly = Assembly.Load(AssemblyFile);
            }
            else
            {
                StartAssembly = Assembly.LoadFrom(AssemblyFile);
            }
            AssemblyInstaller StartAssemblyInstaller = new AssemblyInstaller(StartAssembly, StartParam.ToArray());
            StartInstall.Installers.Add(StartAssemblyInstaller);
            // The install log path is relative, so it resolves against the current directory.
            StartInstall.Context = new InstallContext("Logs\\Install.txt", StartParam.ToArray());

            try
            {
                IDictionary StartState = new Hashtable();
                if (Install)
                {
                    StartInstall.Install(StartState);
                }
                else
                {
                    StartInstall.Uninstall(null);
                }
            }
            catch (Exception ex)
            {
                d_logger.Debug(ex.Message);
                d_logger.Debug(ex);
            }
        }
    }
}
