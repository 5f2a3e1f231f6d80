/*
 * Tests UpdateInfluxdbConfig.exe, which takes a root folder and rewrites the quoted dir lines in
 * influxdb.conf to point under it. When cmdInstall.bat is in the folder, the service is then
 * started. The first test checks the rewritten paths and a running influxd; the second test leaves
 * cmdInstall.bat out, so only the file rewrite is checked.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class UpdateInfluxdbConfigTests
    {
        [Fact]
        public void MovesTheFoldersThenStartsTheService()
        {
            string Dir = Host.CopyBin();
            string Root = Path.Combine(Dir, "root");
            Host.Run("mono", "UpdateInfluxdbConfig.exe " + Root, Dir);
            try
            {
                string Conf = File.ReadAllText(Path.Combine(Dir, "influxdb.conf"));
                foreach (string Name in new[] { "meta", "data", "wal" })
                {
                    // Each folder name must end up as its own quoted path under Root.
                    Assert.Contains($"dir = \"{Root}/{Name}\"", Conf);
                }
                Assert.True(Host.WaitForPing(true));
                Assert.True(Directory.Exists(Path.Combine(Root, "meta")));
            }
            finally
            {
                Host.Stop(Dir);
            }
        }

        [Fact]
        public void RewritesOnlyQuotedDirLines()
        {
            // No cmdInstall.bat is copied, so nothing is started.
            string Dir = Host.CopyBin(false);
            string Conf = Path.Combine(Dir, "influxdb.conf");
            // The config holds a quoted dir line, a commented-out dir line and an unrelated key;
            // only the first of these may ever change.
            string[] Lines = { "[meta]", "  dir = \"/var/lib/influxdb/meta\"", "  # dir = none", "  retention-autocreate = true" };
            File.WriteAllLines(Conf, Lines);

            Host.Run("mono", "UpdateInfluxdbConfig.exe C:\\\\", Dir);
            Assert.Equal(Lines, File.ReadAllLines(Conf));

            // One trailing backslash on the root is dropped before the last segment is put under it.
            Host.Run("mono", $"UpdateInfluxdbConfig.exe \"{Dir}/root\\\\\"", Dir);
            // Only the quoted line changes: its last segment, meta, is placed under the root, so
            // the comment and the other key stay as written.
            Lines[1] = $"  dir = \"{Dir}/root/meta\"";
            Assert.Equal(Lines, File.ReadAllLines(Conf));
        }
    }
}
