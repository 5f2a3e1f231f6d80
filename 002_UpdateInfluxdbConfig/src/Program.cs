/*
 * Rewrites the storage paths in influxdb.conf, which sits next to the executable, so that they sit
 * under the folder given as the first argument, then runs cmdInstall.bat from the same folder
 * without a window and waits for it to finish. Read builds the whole new text in memory and closes
 * its reader before Save deletes and rewrites the file. With no argument or an argument of exactly
 * "C:\", the config is left unchanged but the batch file still runs.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;
namespace UpdateInfluxdbConfig
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0) {
                Console.WriteLine("正在修改数据库存储位置： " + args[0]);
                // The comparison is exact and case-sensitive, so "c:\" or "C:" still go through
                // the rewrite.
                if (args[0] != "C:\\") {
           
                    // Drops one trailing backslash, but not a drive root's: "D:" would make
                    // Path.Combine yield "D:data", a path relative to the drive's current folder.
                    if (args[0].Last() == '\\' && !args[0].EndsWith(":\\")) {
                        args[0] = args[0].Substring(0, args[0].Length - 1);
                    }
                    
                    string influxConfPath = AppDomain.CurrentDomain.BaseDirectory + "influxdb.conf";
                    if (File.Exists(influxConfPath))
                    {
                        
                        // A missing config file is skipped without a message.
                        Read(influxConfPath, args[0]);
                    }
                    
                }
            }
        
            Console.WriteLine("正在注册influxdb服务...");
            var batPath = AppDomain.CurrentDomain.BaseDirectory + "cmdInstall.bat";
            if (File.Exists(batPath))
            {
                using (var cmd = new Process())
                {
                    
                    cmd.StartInfo.FileName = batPath;
                    cmd.StartInfo.UseShellExecute = false;
                    cmd.StartInfo.CreateNoWindow = true;
                    
                    cmd.Start();
                    
                    // The exit code is not checked, so the finishing message prints once the batch
                    // file ends, whatever its result.
                    cmd.WaitForExit();
                    
                    
                }
            }
            Console.WriteLine("注册完成");
        }

        /// <summary>
        /// Copies every line unchanged except those holding "dir =", whose first quoted value gets
        /// a new root.
        /// </summary>
        internal static void Read(string path,string dbPath) {
            StringBuilder sb = new StringBuilder();
            using (StreamReader re = new StreamReader(path,Encoding.UTF8))
            {          
                string line;
                while ((line = re.ReadLine()) != null)
                {
                    // This is a substring match, so a line such as "wal-dir = ..." is rewritten
                    // too.
                    if (line.Contains("dir =")) {
                        string[] all = line.Split('\"');
                        // A "dir =" line with no quote is copied as is.
                        if (all.Length< 2)
                        {
                            sb.AppendLine(line);
                        }
                        else {
                            // Keeps only the last '/' or '\' segment of the old quoted value and puts it
                            // under the new root, e.g. "/var/lib/influxdb/data" with root "D:\db"
                            // becomes "D:\db\data"; backslashes are then doubled so the quoted
                            // string stays a valid escaped path.
                            all[1] = Path.Combine(dbPath, all[1].Split('/', '\\').Last()).Replace("\\","\\\\");
                            // Joining on the same quote character restores the other pieces, so
                            // any text after the closing quote is kept.
                            sb.AppendLine(string.Join("\"",all));
                        }
                    }
                    else
                    {
                        sb.AppendLine(line);
                    }
                }
                
            }
            Save(sb.ToString(), path);
        }

        internal static void Save(string txt ,string path) {
            
            // The file is deleted first, so OpenOrCreate always starts from an empty file and no
            // old bytes remain past the new end.
            File.Delete(path);
            FileStream fs = new FileStream(path, FileMode.OpenOrCreate);
            StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
            sw.Write(txt);
            sw.Flush();
            sw.Close();
            fs.Close();

        }
    }
}
