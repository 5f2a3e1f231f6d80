/*
 * Tests the shipped programs together. One test runs InfluxDB.exe under mono-service from a
 * temporary copy of bin and checks that influxd answers pings and creates its folders. The other
 * loads the exe and compares the installer's service name with the service's.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Xunit;

namespace Tests
{
    public class InfluxDBTests
    {
        [Fact]
        public void ServiceRunsInfluxdUntilStopped()
        {
            string Dir = Host.CopyBin();
            // Meta, data and wal all point under the temporary folder, so the folder checks below
            // show that influxd read this config.
            File.WriteAllText(Path.Combine(Dir, "influxdb.conf"),
                $"[meta]\n  dir = \"{Dir}/meta\"\n[data]\n  dir = \"{Dir}/data\"\n  wal-dir = \"{Dir}/wal\"\n");
            // The -l lock file is where mono-service records the pid, which Host.Stop reads to end
            // the service.
            Host.Run("mono-service", "-l:InfluxDB.lock -d:" + Dir + " InfluxDB.exe", Dir);
            try
            {
                Assert.True(Host.WaitForPing(true));
                Assert.True(Directory.Exists(Path.Combine(Dir, "meta")));
                Assert.True(Directory.Exists(Path.Combine(Dir, "data")));
            }
            finally
            {
                Host.Stop(Dir);
            }
        }

        [Fact]
        public void InstallerRegistersTheServiceByItsName()
        {
            Assembly Exe = Assembly.LoadFrom(Path.Combine(Host.Bin, "InfluxDB.exe"));
            // Assert.Single fails when no type carries RunInstaller(true), and also when more than
            // one does.
            Type Found = Assert.Single(Exe.GetTypes(), t => t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true);
            var Project = (Installer)Activator.CreateInstance(Found);
            var Service = (ServiceBase)Activator.CreateInstance(Exe.GetType("InfluxDB.InfluxDB"), true);
            Assert.Equal(Service.ServiceName, Project.Installers.OfType<ServiceInstaller>().Single().ServiceName);
        }
    }
}
