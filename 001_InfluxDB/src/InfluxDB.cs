using log4net;

using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace InfluxDB
{
    /// <summary>
    /// Keeps influxd.exe, shipped beside this exe, running while the service runs.
    /// </summary>
    class InfluxDB : ServiceBase
    {
        static readonly ILog d_logger = LogManager.GetLogger("Debug");

        Process d_influxd;

        public InfluxDB()
        {
            ServiceName = "InfluxDB";
        }

        protected override void OnStart(string[] args)
        {
            // The service's working directory is not the exe folder, so both paths come from
            // BaseDirectory, which a service host may give without a trailing separator.
            string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
            d_influxd = new Process();
            d_influxd.StartInfo.FileName = Path.Combine(BaseDir, "influxd.exe");
            d_influxd.StartInfo.Arguments = "-config \"" + Path.Combine(BaseDir, "influxdb.conf") + "\"";
            d_influxd.StartInfo.UseShellExecute = false;
            d_influxd.StartInfo.CreateNoWindow = true;
            d_influxd.Start();
            d_logger.Debug("Started influxd, pid " + d_influxd.Id);
        }

        protected override void OnStop()
        {
            d_logger.Debug("Stopping influxd");
            // influxd may have exited on its own (a port in use, a bad config); Kill would then
            // throw and the service could not be stopped.
            if (!d_influxd.HasExited)
            {
                d_influxd.Kill();
            }
            d_influxd.WaitForExit();
            d_influxd.Dispose();
        }
    }
}
