using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace CPUppm.Tests {
    /// <summary>Starts the score server stand-in from stubs/ScoreServer on a free loopback port.</summary>
    public sealed class ScoreServer : IDisposable {
        readonly Process server;
        public readonly WebProxy Proxy;

        public ScoreServer() {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string root = AppContext.BaseDirectory;
            // Walks up from the test output folder until it finds one that holds stubs.
            while (!Directory.Exists(Path.Combine(root, "stubs"))) { root = Path.GetDirectoryName(root); }
            server = new Process {
                StartInfo = new ProcessStartInfo("dotnet", "run --project \"" + Path.Combine(root, "stubs", "ScoreServer") + "\" -- --urls http://127.0.0.1:" + port) {
                    RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
                }
            };
            server.Start();
            // Reading both streams asynchronously keeps the child from blocking on a full pipe.
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            Proxy = new WebProxy("http://127.0.0.1:" + port);
            WebRequest.DefaultWebProxy = Proxy;
            for (int wait = 0; Program.Conn("Read", "Verizon", "CPUpp") != "2.4"; wait++) {
                if (wait == 240 || server.HasExited) { throw new Exception("the score server stand-in did not start"); }
                Thread.Sleep(500);
            }
        }

        public void Dispose() {
            // Kill(true) ends the whole process tree, which is needed because dotnet run starts
            // the server as a child process.
            server.Kill(true);
            server.Dispose();
        }
    }

    public class OnlineTests : ProgramRun, IClassFixture<ScoreServer> {
        /// <summary>
        /// Stored names are the machine name, an underscore and the CPU model, so this machine's
        /// rows start with this prefix.
        /// </summary>
        static readonly string Me = Environment.MachineName + "_";

        public OnlineTests(ScoreServer server) {
            WebRequest.DefaultWebProxy = server.Proxy;
        }

        static string[] Rows(string output) {
            return output.Split('\n').Where(l => l.StartsWith("No.")).ToArray();
        }

        [Fact]
        public void TestThenUploadStoresOneRecordAndReplacesIt() {
            ShortRuns();
            // A first run lets Main set MyCp.UserName, so that a record left by an earlier test
            // can be deleted.
            Run("exit\n");
            Program.Delete(Program.MyCp.UserName);
            // An upload before any test is refused; after the test, the first upload creates the
            // record with Input and the second replaces it with Modify.
            string output = Run("upload\ntest\n\nupload\nupload\nexit\n");
            Assert.Contains("请先进行CPU测试", output);
            Assert.DoesNotContain("软件版本获取失败", output);
            int input = output.IndexOf("Input CPUpp#" + Program.MyCp.UserName);
            Assert.True(input > output.IndexOf("测试开始于"));
            Assert.True(output.IndexOf("Modify CPUpp#" + Program.MyCp.UserName) > input);
            Assert.Equal(2, output.Split("存档上传成功").Length - 1);
            Assert.Equal(Program.MyCp.ToUpLoad(), Program.Read(Program.MyCp.UserName));
            // ReadAllbyBlock lines hold Block#Nid followed by :|, so exactly one line names this
            // machine.
            Assert.Single(Program.ReadAllbyBlock().Split("\r\n"), l => l.Contains("#" + Program.MyCp.UserName + ":|"));
        }

        [Fact]
        public void ANewerServerVersionRefusesTheUpload() {
            SaveConfig(100, 200, 300, 400, 50);
            Run("exit\n");
            Program.Delete(Program.MyCp.UserName);
            // A server version of 9.9 makes both upload and test refuse, so no test starts and no
            // record is stored.
            Program.Conn("Modify", "Verizon", "CPUpp", "9.9");
            try {
                string output = Run("upload\ntest\n\nstop\nexit\n");
                Assert.Contains("软件版本太低，请升级到9.9", output);
                Assert.Contains("软件版本太低，最新版本9.9", output);
                Assert.DoesNotContain("测试开始于", output);
                Assert.Equal("", Program.Read(Program.MyCp.UserName));
            } finally {
                // The fixture server is shared with the class's other tests, so its version is
                // restored even on failure.
                Program.Conn("Modify", "Verizon", "CPUpp", "2.4");
            }
        }

        [Fact]
        public void ListsRankByTotalScoreAndDeleteRemovesARecord() {
            // Totals 100, 102 ... 308 for n000 to n104; this machine's 151 comes 80th, between n026 and n025.
            for (int i = 0; i <= 104; i++) {
                Program.Upload("n" + i.ToString("000"), (1000 + 20 * i) + "|0|0|0|0|Linux|AMD Ryzen 7 5800X 8-Core Processor|AMD|0|8|16");
            }
            SaveConfig(1510, 0, 0, 0, 0);
            // Each list command ends with -----结束-----, so the sections come from upload and list,
            // user, list 101 and listall in that order.
            string[] sections = Run("upload\nlist\nuser\nlist 101\nlistall\nexit\n").Split("-----结束-----");

            string[] list = Rows(sections[0]);
            // List shows the top ten, then the rows just above, at and below this machine; 79
            // records outrank its total of 151.
            Assert.Equal(13, list.Length);
            Assert.StartsWith("No.1\tn104_", list[0]);
            Assert.StartsWith("No.10\tn095_", list[9]);
            Assert.Contains("---我的排行---", sections[0]);
            Assert.StartsWith("No.79\tn026_", list[10]);
            Assert.StartsWith("No.80\t" + Me, list[11]);
            Assert.StartsWith("No.81\tn025_", list[12]);
            Assert.Equal(list, Rows(sections[1]));

            string[] page = Rows(sections[2]);
            Assert.Contains("第101名到第110名", sections[2]);
            // There are 106 records (105 uploaded plus this machine), so the page for ranks 101 to
            // 110 has six rows.
            Assert.Equal(6, page.Length);
            Assert.StartsWith("No.101\tn005_", page[0]);
            Assert.StartsWith("No.106\tn000_", page[5]);

            string[] all = Rows(sections[3]);
            // Listall stops at 100 rows even though 106 records exist.
            Assert.Equal(100, all.Length);
            Assert.StartsWith("No.100\tn006_", all[99]);

            Program.Delete("n104");
            list = Rows(Run("list\nexit\n"));
            Assert.StartsWith("No.1\tn103_", list[0]);
            Assert.DoesNotContain(list, r => r.Contains("n104_"));
        }
    }
}
