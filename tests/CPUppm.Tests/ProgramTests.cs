/*
 * Drives the console program end to end: each test moves into a fresh temporary folder, resets
 * Program.MyCp, points web requests at a dead loopback port, feeds Main scripted lines and checks
 * the captured output. The console, the current directory, static state and the default proxy are
 * all process-wide, so the assembly disables test parallelization. SaveConfig writes the config
 * that Main loads at start, and ShortRuns shortens timed runs through reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CPUppm.Tests {
    /// <summary>
    /// Runs the program as a user does: Main, then Loops reading the given lines. Each test starts
    /// in an empty folder with no score, and with no score server answering unless it says so.
    /// </summary>
    public abstract class ProgramRun : IDisposable {
        readonly string folder = Directory.CreateTempSubdirectory("cpuppm").FullName;
        readonly string start = Directory.GetCurrentDirectory();

        protected ProgramRun() {
            // CPUppm.config is a relative path, so it resolves against this per-test folder.
            Directory.SetCurrentDirectory(folder);
            // MyCp is static and outlives a run, so each test starts from an instance with no
            // score.
            Program.MyCp = new ClsComputer();
            // Nothing is expected to answer on port 1, so online requests fail unless a test
            // installs another proxy.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
        }

        public void Dispose() {
            // Windows will not delete a folder that is the current directory.
            Directory.SetCurrentDirectory(start);
            Directory.Delete(folder, true);
        }

        internal static string Run(string lines) {
            var output = new StringWriter();
            // Each script ends with exit or close so that the loop returns.
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            // Calling the entry point by reflection runs Main in this process, so its static state
            // stays visible to the test.
            typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            return output.ToString();
        }

        /// <summary>Makes each timed run of 'test' last a moment instead of 20 seconds.</summary>
        internal static void ShortRuns() {
            // The timer is static, so the 300 ms interval stays in force for the rest of the
            // process.
            var timer = (System.Timers.Timer)typeof(Program).GetField("StopRun", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            timer.Interval = 300;
        }

        internal static void SaveConfig(params int[] scores) {
            var cp = new ClsComputer { SystemInfo = "Linux", CpuName = "AMD Ryzen 7 5800X 8-Core Processor" };
            cp.Score = scores;
            File.WriteAllBytes("CPUppm.config", cp.ToBytes());
        }
    }

    public class ProgramTests : ProgramRun {

        [Fact]
        public void StartShowsTheMachineAndLoadsTheSavedScores() {
            SaveConfig(100, 200, 300, 400, 50);
            string output = Run("score\nexit\n");
            Assert.Contains("Verizon:2.4", output);
            Assert.Contains("登录名:" + Environment.MachineName + "_" + ClsComputer.ExtractCpuModel(Program.MyCp.CpuName), output);
            Assert.Contains("逻辑处理器数: " + Environment.ProcessorCount, output);
            if (OperatingSystem.IsLinux()) {
                Assert.Contains(File.ReadAllLines("/proc/cpuinfo").First(l => l.StartsWith("model name")).Split(':', 2)[1].Trim(), output);
            }
            // The scores 100, 200, 300, 400 and 50, with the fifth tripled, sum to 1150; a tenth
            // of that is 115.
            Assert.Contains("总分:115", output);
        }

        [Fact]
        public void LocalCommandsAnswerAndUnknownOnesAreRefused() {
            // Help text appears once although help is sent twice, because close ends the loop
            // first; two of the unknown inputs are refused.
            string output = Run("info\nhelp\nabs\n\nfoo\nlist x\nscore\nclose\nhelp\n");
            Assert.Equal(2, output.Split("处理器: ").Length - 1);
            Assert.Equal(1, output.Split("listall\t查看全部计算机性能排名").Length - 1);
            Assert.Contains("0|0|0|0|0|" + Program.MyCp.SystemInfo + "|", output);
            Assert.Equal(2, output.Split("没有找到该指令").Length - 1);
            Assert.Contains("请先进行CPU测试", output);
        }

        [Fact]
        public void TestStopsOnAnyReplyThenRunsAndSavesTheScores() {
            ShortRuns();
            // Runs on a task with a one-minute limit, so a timed run that never stops fails the
            // test instead of hanging it.
            var run = System.Threading.Tasks.Task.Run(() => Run("test\nstop\ntest\n\nno\ntest\n\n\nscore\nexit\n"));
            Assert.True(run.Wait(TimeSpan.FromMinutes(1)), "the timed runs did not end");
            string output = run.Result;
            Assert.Equal(2, output.Split("软件版本获取失败").Length - 1);
            // The first two tests get a reply and stop, so only one run starts.
            Assert.Equal(1, output.Split("测试开始于").Length - 1);
            Assert.All(Program.MyCp.Score, s => Assert.True(s > 0));
            // The sixteen-thread score is shown as three tenths of Score[4], to one decimal place.
            string sixteen = (Program.MyCp.Score[4] * 0.3).ToString("f1");
            Assert.Contains("十六线程组合运算 总分数：" + sixteen, output);
            Assert.Contains("16组合运算:" + sixteen, output);
            Assert.Contains("总分:" + Program.MyCp.TotalScore(), output);
            Assert.Equal(Program.MyCp.Score, new ClsComputer("Coputer", File.ReadAllBytes("CPUppm.config")).Score);
        }

        [Fact]
        public void OnlineCommandsEndWhenNoServerAnswers() {
            SaveConfig(100, 200, 300, 400, 50);
            string output = Run("upload\nlist\nlist 3\nlistall\nexit\n");
            Assert.Contains("软件版本获取失败", output);
            // With no server, three end markers are still expected from the four commands.
            Assert.Equal(3, output.Split("-----结束-----").Length - 1);
        }
    }
}
