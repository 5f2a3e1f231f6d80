using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

// Every test that starts influxd uses port 8086, so none may run beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the built programs from a temporary copy of bin/, as they are shipped.
    /// </summary>
    static class Host
    {
        public static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../bin"));

        public static string CopyBin(bool WithInstallBat = true)
        {
            string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Dir);
            foreach (string File in Directory.GetFiles(Bin))
            {
                string Name = Path.GetFileName(File);
                if (Name != "influxd.exe" && Name != "InfluxDB.lock" && (WithInstallBat || Name != "cmdInstall.bat"))
                {
                    System.IO.File.Copy(File, Path.Combine(Dir, Name));
                }
            }
            Run("ln", "-s /usr/bin/influxd influxd.exe", Dir);
            return Dir;
        }

        public static void Run(string FileName, string Arguments, string Dir)
        {
            var Info = new ProcessStartInfo(FileName, Arguments) { WorkingDirectory = Dir, UseShellExecute = false };
            using (var Started = Process.Start(Info))
            {
                Started.WaitForExit();
            }
        }

        /// <summary>
        /// Waits up to a minute for the ping to answer 204 (Up) or for the port to be closed.
        /// </summary>
        public static bool WaitForPing(bool Up)
        {
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    using (var Response = (HttpWebResponse)WebRequest.Create("http://127.0.0.1:8086/ping").GetResponse())
                    {
                        if (Up && Response.StatusCode == HttpStatusCode.NoContent) return true;
                    }
                }
                catch (WebException)
                {
                    if (!Up) return true;
                }
                Thread.Sleep(500);
            }
            return false;
        }

        /// <summary>
        /// Ends the service as `kill $(cat InfluxDB.lock)` does and waits until influxd is gone.
        /// </summary>
        public static void Stop(string Dir)
        {
            string Lock = Path.Combine(Dir, "InfluxDB.lock");
            if (File.Exists(Lock))
            {
                Run("kill", File.ReadAllText(Lock).Trim(), Dir);
            }
            Assert.True(WaitForPing(false), "influxd still answers after the stop");
        }
    }
}
