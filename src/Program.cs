/*
 * Runs an interactive console CPU benchmark: Main gathers processor details for the current OS,
 * loads a saved ClsComputer from CPUppm.config if present, prints the details and hands control to
 * Loops, which dispatches typed commands. Test runs counting loops on 1, 2, 4, 8 and then 16
 * threads, each phase gated by the volatile StartRun flag that StartRunT raises and the one-shot
 * 20-second StopRun timer lowers. Workers add their scaled counts into the shared TmpScore under a
 * lock on MyCp, and Test rescales the total into MyCp.Score and saves the profile to the config
 * file. Upload and ranking commands go through Conn, which sends an HTTP GET with the action and
 * fields in the query string. WebList parses the returned block into a list sorted by TotalScore,
 * highest first.
 */
using System;
using System.IO;
using System.Management;
using System.Threading;
using System.Net;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Timers;
using System.Collections.Generic;

namespace CPUppm {
    /// <summary>
    /// All state lives in static fields shared by the command loop and the benchmark worker
    /// threads.
    /// </summary>
    class Program {
        /// <summary>
        /// Holds the running total for the current test phase; Test sets it to 0 before each phase,
        /// workers add to it under lock(MyCp), and Test then rescales it into a score.
        /// </summary>
        public static ulong TmpScore = 0; //测试分数暂存
        /// <summary>
        /// Replaced by the instance loaded from CPUppm.config when that file exists, then filled in
        /// by GetInfo; it also serves as the lock object for TmpScore updates.
        /// </summary>
        public static ClsComputer MyCp = new ClsComputer(); //计算机类
        /// <summary>
        /// Compared against the version string the server returns, in both UploadScore and Test.
        /// </summary>
        public static double Version = 2.4; //版本号 
        /// <summary>
        /// Declared volatile so the workers' spin loops see the changes made by StartRunT on the
        /// main thread and by StopRunT on the timer thread.
        /// </summary>
        private static volatile bool StartRun = false; //开始测试标志
        /// <summary>
        /// AutoReset is false, so after StartRunT enables it the timer fires once, 20000 ms later,
        /// giving each phase a counting window of about 20 seconds.
        /// </summary>
        private static System.Timers.Timer StopRun = new System.Timers.Timer { Interval = 20000, AutoReset = false }; //配置计时器（超时结束）
        /// <summary>
        /// Each worker reads this for its messages and then increments it; it is set back to 0 only
        /// at the start of Test.
        /// </summary>
        private static int lineid; //线程序号
        static void Main(string[] args) {

            Console.Title = "CPU++m " + Convert.ToString(Version); //将标题设为CPU++m
            // Hooked up once at startup so the Elapsed handler is already attached when StartRunT
            // first enables the timer.
            StopRun.Elapsed += new System.Timers.ElapsedEventHandler(StopRunT); //设置计时器规则（超时结束）

            //尝试加载配置文件
            if (File.Exists("CPUppm.config")) {
                // GetInfo runs after this, so the hardware fields, UserName and SystemInfo it sets
                // overwrite whatever values the file supplied.
                MyCp = new ClsComputer("Coputer", File.ReadAllBytes("CPUppm.config"));
            }

            // Must run before the banner because UserName is only set here.
            GetInfo();

            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("欢迎使用CPU++m\r\nVerizon:" + Convert.ToString(Version));
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("登录名:" + MyCp.UserName + "\r\n");
            Info(MyCp);
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("输入'help'查看指令帮助，输入'test'开始测试");

            // Blocks until the user types exit or close; returning from it ends the program.
            Loops();
        }
        /// <summary>
        /// 输出计算机的信息
        /// </summary>
        public static void Info(ClsComputer Cp) {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("系统信息：" + Cp.SystemInfo);
            Console.WriteLine("处理器: " + Cp.CpuName);
            Console.WriteLine("制造商: " + Cp.CpuManufacturer);
            Console.WriteLine("时钟频率: " + Cp.CpuMaxClockSpeed.ToString() + " MHz");
            Console.WriteLine("逻辑处理器数: " + Cp.CpuNumberOfLogicalProcessors.ToString());
            Console.WriteLine("核芯数: " + Cp.CpuNumberOfCores.ToString());
            Console.WriteLine();
        }

        /// <summary>
        /// 把计算机数据保存到Web
        /// </summary>
        public static void UploadScore() {
            // Conn returns "" on any network failure, and TryParse rejects that, so an unreachable
            // server lands in the first branch. Example: Version 2.4 and a server reply of "2.5"
            // prints the upgrade message and uploads nothing.
            string SoftWare = Conn("Read", "Verizon", "CPUpp");
            double NewSoftWare;
            if (!double.TryParse(SoftWare, out NewSoftWare)) {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("软件版本获取失败，请检查网络连接");
            } else if (Version < NewSoftWare) {
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("软件版本太低，请升级到" + NewSoftWare.ToString());
            } else {
                Console.ForegroundColor = ConsoleColor.White;
                // A zero single-thread score means no test has produced a result yet, either in
                // this session or in the loaded profile.
                if (MyCp.Score[0] == 0) {
                    Console.WriteLine("请先进行CPU测试,输入'test'进行测试");
                } else {
                string Reply;
                // IsOkName is true when the server has nothing stored under this name, so the
                // record is created with Upload; otherwise the existing record is updated with
                // Modify. A failed lookup also returns "" and so takes the Upload path.
                if (!IsOkName(MyCp.UserName)) {
                    Reply = Modify(MyCp.UserName, MyCp.ToUpLoad());
                } else {
                    Reply = Upload(MyCp.UserName, MyCp.ToUpLoad());
                }
                Console.WriteLine(Reply);
                // An empty reply is Conn's failure value, so it is reported as an upload failure.
                if (Reply == "") {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("存档上传失败，请检查网络连接");
                } else {
                    Console.WriteLine("存档上传成功!输入'list'查看我的排名\r\n");
                }
            }
            }
        }
        /// <summary>
        /// 主循环
        /// </summary>
        public static void Loops() {
            while (true) {
                Console.ForegroundColor = ConsoleColor.White;
                // A null from ReadLine at end of input becomes "", which the empty case ignores,
                // so the loop keeps waiting.
                string order = (Console.ReadLine() ?? "").ToLower().Trim();
                switch (order) {
                    case "info":
                        Info(MyCp);
                        break;
                    case "test":
                        Test();
                        break;
                    case "exit":
                    case "close":
                        return;
                    case "score":
                        ScoreShow(MyCp);
                        break;
                    case "upload":
                        UploadScore();
                        break;
                    case "user":
                    case "list":
                        ListUser();
                        break;
                    case "listall":
                        ListALL();
                        break;
                    case "help":
                        Console.ForegroundColor = ConsoleColor.White;
                        Console.WriteLine("\r\n帮助");
                        Console.WriteLine("info\t查看计算机信息");
                        Console.WriteLine("test\t进行基础测试");
                        Console.WriteLine("exit\t退出程序");
                        Console.WriteLine("score\t查看跑分结果");
                        Console.WriteLine("list\t查看计算机性能排名");
                        Console.WriteLine("list [数字]\t查看第[数字]名到[数字+0]名的分数");
                        Console.WriteLine("listall\t查看全部计算机性能排名");
                        Console.WriteLine("help\t查看Cpu++帮助");
                        Console.WriteLine();
                        break;
                    case "":
                        break;
                    // Prints the exact string that UploadScore would send; this command is not
                    // listed in help.
                    case "abs":
                        Console.WriteLine(MyCp.ToUpLoad());
                        break;
                    default:
                        // 处理带参数的命令（如 "list 10"）
                        string[] parts = order.Split(' ');
                        switch (parts[0]) {
                            case "list":
                                int StartId;
                                // A non-numeric argument such as "list abc" fails TryParse and
                                // prints the unknown-command message.
                                if (int.TryParse(parts[1], out StartId)) {
                                    ListUser(StartId);
                                } else {
                                    Console.ForegroundColor = ConsoleColor.Red;
                                    Console.WriteLine("没有找到该指令,输入'help'查看帮助");
                                }
                                break;
                            default:
                                Console.ForegroundColor = ConsoleColor.Red;
                                Console.WriteLine("没有找到该指令,输入'help'查看帮助");
                                break;
                        }
                        break;
                } 
            }
        }
        /// <summary>
        /// 输出计算机性能前100名单（从Web）
        /// </summary>
        public static void ListALL() 
            {
            // WebList already returns entries in descending total order, so printing from the
            // start gives the ranking.
            List<ClsComputer> CpList = WebList();
            //显示排行榜
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\r\n-----性能前100计算机排行-----\r\n");
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("No\t登录名\t\t\t\t总分\t\t单线程\t双线程\t四线程\t八线程\t16线程");

            // Prints at most 100 rows and stops early once Index reaches the list length. An empty
            // list prints only the header and footer.
            for (int Index = 0; Index <= 99; Index++) {
                if (CpList.Count == Index) { break; }

                Console.WriteLine(CpList[Index].ToShow(Index + 1));

            }
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\r\n-----结束-----\r\n");

        }
        /// <summary>
        /// 输出计算机性能前十名单（从Web）
        /// </summary>
        public static void ListUser() {
            List<ClsComputer> CpList = WebList();
            //显示排行榜
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\r\n-----性能前十顶尖计算机排行-----\r\n");
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("No\t登录名\t\t\t\t总分\t\t单线程\t双线程\t四线程\t八线程\t16线程");

            // Same as ListALL, but capped at the first ten entries.
            for (int Index = 0; Index <= 9; Index++) {
                if (CpList.Count == Index) { break; }

                Console.WriteLine(CpList[Index].ToShow(Index + 1));

            }
            // Finds the first entry whose name matches this machine's UserName and prints it with
            // its neighbours. Example: a match at Index 4 prints ranks 4, 5 and 6. If the name is
            // not on the list, this section is skipped entirely.
            for (int Index = 0; Index <= CpList.Count - 1; Index++) {
                if (CpList[Index].UserName == MyCp.UserName) {
                    Console.WriteLine("\r\n---我的排行---\r\n");
                    //输出前一个
                    if (Index != 0) {
                        Console.ForegroundColor = ConsoleColor.Gray;
                        Console.WriteLine(CpList[Index - 1].ToShow(Index));
                    }
                    //输出自己
                    Console.ForegroundColor = ConsoleColor.Cyan;
                    Console.WriteLine(CpList[Index].ToShow(Index + 1));
                    //输出后一个
                    if (Index != CpList.Count - 1) {
                        Console.ForegroundColor = ConsoleColor.Gray;
                        Console.WriteLine(CpList[Index + 1].ToShow(Index + 2));
                    }
                    break;
                }

            }
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\r\n-----结束-----\r\n");

        }
        /// <summary>
        /// 输出指定名次起十名计算机性能名单（从Web）
        /// </summary>
        public static void ListUser(int id) {
            // id is a 1-based rank. Math.Max turns any id of 0 or less into index 0. Example: id
            // 10 walks indices 9 to 18 and prints ranks 10 to 19, while the heading always shows
            // id to id+9 as typed.
            List<ClsComputer> CpList = WebList();
            //显示排行榜
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\r\n-----第" + id + "名到第" + (id + 9) + "名计算机排行-----\r\n");
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("No\t登录名\t\t\t\t总分\t\t单线程\t双线程\t四线程\t八线程\t16线程");

            for (int Index = Math.Max(id - 1, 0); Index <= id + 8; Index++) {
                // Stops at the end of the list, so ranks beyond the last entry are silently
                // omitted.
                if (CpList.Count <= Index) { break; }

                Console.WriteLine(CpList[Index].ToShow(Index + 1));

            }
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("\r\n-----结束-----\r\n");
        }
        /// <summary>
        /// 输出计算机的分数
        /// </summary>
        public static void ScoreShow(ClsComputer cp) {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine();
            if (cp.Score[0] == 0) {
                Console.WriteLine("请先进行CPU测试,输入'test'进行测试");
            } else {
                Console.WriteLine("测试结果：");
                Console.Write("\t单线程运算:");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("{0:f1}", cp.Score[0] * 0.1);

                Console.ForegroundColor = ConsoleColor.White;
                Console.Write("\t双线程运算:");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("{0:f1}", cp.Score[1] * 0.1);

                Console.ForegroundColor = ConsoleColor.White;
                Console.Write("\t四线程运算:");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("{0:f1}", cp.Score[2] * 0.1);

                Console.ForegroundColor = ConsoleColor.White;
                Console.Write("\t八线程运算:");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("{0:f1}", cp.Score[3] * 0.1);

                Console.ForegroundColor = ConsoleColor.White;
                Console.Write("\t16组合运算:");
                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("{0:f1}", cp.Score[4] * 0.3);

                Console.Write("\r\n总分:");
                Console.ForegroundColor = ConsoleColor.Red;
                // The total comes from ClsComputer.TotalScore.
                Console.WriteLine(Convert.ToString(cp.TotalScore()));
            }
        }
        /// <summary>
        /// 输出测试项目的介绍
        /// </summary>
        public static void Test() {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("测试内容：");
            Console.WriteLine("\t单线程运算");
            Console.WriteLine("\t\t单线程长整数(Int64)运算");
            Console.WriteLine("\t\t单线程浮点数(Double)运算");
            Console.WriteLine("\t多线程运算");
            Console.WriteLine("\t\t双线程长整数(Int64)运算");
            Console.WriteLine("\t\t双线程浮点数(Double)运算");
            Console.WriteLine("\t\t四线程长整数(Int64)运算");
            Console.WriteLine("\t\t四线程浮点数(Double)运算");
            Console.WriteLine("\t\t八线程长整数(Int64)运算");
            Console.WriteLine("\t\t八线程浮点数(Double)运算");
            Console.WriteLine("\t\t十六线程组合运算");
            Console.WriteLine("大约所需要测试时间为4分钟");
            Console.WriteLine("\r\n\r\n按回车键继续,输入stop停止测试。\r\n");
            // Only a bare Enter continues. Any other input, including "stop", returns before
            // anything runs, and so does a null at end of input.
            if (Console.ReadLine() != "") { return; }

            // The same version check as UploadScore, but here a stale version or a failed lookup
            // only warns, and Enter still lets the test run.
            string SoftWare = Conn("Read", "Verizon", "CPUpp");
            double NewSoftWare;
            if (double.TryParse(SoftWare, out NewSoftWare)) {
                if (Version < NewSoftWare) {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("软件版本太低，最新版本" + NewSoftWare.ToString() + " 跑分为失效跑分，确认继续？\r\n按回车键继续,输入stop停止测试。\r\n");
                    if (Console.ReadLine() != "") { return; }
                }
            }else{
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("软件版本获取失败，请检查网络连接\n跑分为失效跑分，确认继续？\r\n按回车键继续,输入stop停止测试。\r\n");
                    if (Console.ReadLine() != "") { return; }
            }

            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("请不要在分数测试的时候运行其他程序，这将会影响最后得分");

            Console.WriteLine("请注意，本软件使用系统API进行计算，分数将与流畅度挂钩。\r\n如果硬件性能与分数不符，有可能是后台占用、省电模式等因素影响\r\n");

            // Start time, used in the final elapsed-minutes message.
            DateTime time1 = DateTime.Now;
            Console.WriteLine("-----测试开始于" + Convert.ToString(DateTime.Now) + "-----\r\n");

            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("正在运行 单线程运算");

            // Both arrays have 8 slots, the largest per-type thread count. Each phase fills them
            // with new Thread objects because a finished thread cannot be started again.
            Thread[] MyThread = new Thread[8]; //线程对象数组
            Thread[] MyThreadD = new Thread[8]; //线程对象数组
            TmpScore = 0;
            // lineid is reset here only, so thread numbers keep climbing across all phases of one
            // test.
            lineid = 0; //将线程序号复位
            MyThread[0] = new Thread(new ThreadStart(Speedint64));
            MyThreadD[0] = new Thread(new ThreadStart(SpeedDouble));

            // Each worker is started first and then released by StartRunT. Join waits until the
            // timer clears the flag and the worker has added its count. The int64 and double runs
            // happen one after the other, about 20 seconds each.
            MyThread[0].Start();//启动线程
            StartRunT(); //激活执行开始开关
            MyThread[0].Join();

            MyThreadD[0].Start();//启动线程
            StartRunT(); //激活执行开始开关
            MyThreadD[0].Join();

            // Example: TmpScore = 100000 gives 100000 × 0.1 × 0.67 = 6700, stored as Score[0] and
            // shown as 670.0.
            MyCp.Score[0] = Convert.ToInt32(TmpScore * 0.1 * 0.67); //分数修正
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("单线程运算 结束 分数" + (MyCp.Score[0] * 0.1).ToString("f1"));

            //双线程
            TmpScore = 0;
            for (int i = 0; i <= 1; i++) {
                MyThread[i] = new Thread(new ThreadStart(Speedint64));
                MyThreadD[i] = new Thread(new ThreadStart(SpeedDouble));
            }
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("正在运行 双线程运算");

            for (int i = 0; i <= 1; i++) {
                MyThread[i].Start();//启动线程
            }
            StartRunT(); //激活执行开始开关
            for (int i = 0; i <= 1; i++) {
                MyThread[i].Join();
            }

            for (int i = 0; i <= 1; i++) {
                MyThreadD[i].Start();//启动线程
            }
            StartRunT(); //激活执行开始开关
            for (int i = 0; i <= 1; i++) {
                MyThreadD[i].Join();
            }

            // The two-thread factor is 0.07 instead of 0.1. Example: TmpScore = 200000 gives 0.07
            // × 200000 × 0.67 = 9380.
            TmpScore = (ulong)Convert.ToInt32(0.07 * TmpScore * 0.67);//分数修正

            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("双线程 总分数：" + (TmpScore * 0.1).ToString("f1"));
            MyCp.Score[1] = (int)TmpScore;

            //四线程
            TmpScore = 0;
            for (int i = 0; i <= 3; i++) {
                MyThread[i] = new Thread(new ThreadStart(Speedint64));
                MyThreadD[i] = new Thread(new ThreadStart(SpeedDouble));
            }

            for (int i = 0; i <= 3; i++) {
                MyThread[i].Start();//启动线程
            }
            StartRunT(); //激活执行开始开关
            for (int i = 0; i <= 3; i++) {
                MyThread[i].Join();
            }

            for (int i = 0; i <= 3; i++) {
                MyThreadD[i].Start();//启动线程
            }
            StartRunT(); //激活执行开始开关
            for (int i = 0; i <= 3; i++) {
                MyThreadD[i].Join();
            }
            // The four-thread phase uses a factor of 0.04 on the combined total.
            TmpScore = (ulong)Convert.ToInt32(0.04 * TmpScore * 0.67);//分数修正

            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("四线程 总分数：" + (TmpScore * 0.1).ToString("f1"));
            MyCp.Score[2] = (int)TmpScore;

            //八线程
            TmpScore = 0;
            for (int i = 0; i <= 7; i++) {
                MyThread[i] = new Thread(new ThreadStart(Speedint64));
                MyThreadD[i] = new Thread(new ThreadStart(SpeedDouble));
            }

            for (int i = 0; i <= 7; i++) {
                MyThread[i].Start();//启动线程
            }
            StartRunT(); //激活执行开始开关
            for (int i = 0; i <= 7; i++) {
                MyThread[i].Join();
            }

            for (int i = 0; i <= 7; i++) {
                MyThreadD[i].Start();//启动线程
            }
            StartRunT(); //激活执行开始开关
            for (int i = 0; i <= 7; i++) {
                MyThreadD[i].Join();
            }
            // The eight-thread phase uses a factor of 0.03 and converts with ToUInt64 rather than
            // ToInt32.
            TmpScore = Convert.ToUInt64(0.03 * TmpScore * 0.67);//分数修正
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("八线程 总分数：" + (TmpScore * 0.1).ToString("f1"));
            MyCp.Score[3] = (int)TmpScore;

            //十六线程组合
            TmpScore = 0;
            for (int i = 0; i <= 7; i++) {
                MyThread[i] = new Thread(new ThreadStart(Speedint64));
                MyThreadD[i] = new Thread(new ThreadStart(SpeedDouble));
            }

            // Unlike the earlier phases, both kinds of worker start together and share a single
            // StartRunT, so all 16 threads count during the same 20-second window.
            for (int i = 0; i <= 7; i++) {
                MyThread[i].Start();//启动线程
                MyThreadD[i].Start();//启动线程
            }
            StartRunT(); //激活执行开始开关
            for (int i = 0; i <= 7; i++) {
                MyThread[i].Join();
                MyThreadD[i].Join();
            }

            // The 16-thread phase uses a factor of 0.008, and its score is displayed multiplied by
            // 0.3.
            TmpScore = (ulong)Convert.ToInt32(0.008 * TmpScore * 0.67);//分数修正
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("十六线程组合运算 总分数：" + (TmpScore * 0.3).ToString("f1"));
            MyCp.Score[4] = (int)TmpScore;

            Console.ForegroundColor = ConsoleColor.Red;

            TmpScore = 0;

            Console.WriteLine("\r\n-----基本测试运行完成" + DateTime.Now.ToLongTimeString() + " 共计用时" + (DateTime.Now - time1).TotalMinutes.ToString("f2") + "分钟-----\r\n");
            ScoreShow(MyCp);
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("输入upload将分数上传到服务器,获取计算机性能排名\r\n");


            //自动保存
            File.WriteAllBytes("CPUppm.config", MyCp.ToBytes());
        }

        /// <summary>
        /// 开启测试
        /// </summary>
        private static void StartRunT() {
            // The 200 ms pause gives the just-started workers time to print and reach their wait
            // loops. The flag is raised before the timer is enabled, so the 20-second window
            // starts now.
            Thread.Sleep(200);
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("进程组#" + lineid.ToString() + " 全部开始执行。");
            StartRun = true;
            StopRun.Enabled = true;
        }
        /// <summary>
        /// 结束测试
        /// </summary>
        private static void StopRunT(Object source, ElapsedEventArgs e) {
            // Runs on a timer thread; clearing StartRun makes every counting loop exit.
            StartRun = false;
            StopRun.Enabled = false;
        }
        /// <summary>
        /// long型运算函数
        /// </summary>
        public static void Speedint64() {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("整数(int64)运算：进程#" + lineid.ToString() + " 准备完成，等待其他线程开始");
            lineid++;
            // Polls the flag every millisecond until StartRunT raises it.
            while (!StartRun) {
                //"阻塞" 直到开关开启
                Thread.Sleep(1);
            }
            ulong i = 0;
            // Counts iterations for as long as the flag stays up.
            while (StartRun) {
                i++;
            }
            // Example: 1e9 iterations × 0.00002 = 20000, which is added to TmpScore and printed as
            // 200 (i × 0.01).
            i = Convert.ToUInt64(i * 0.00002);
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("整数(int64)运算 进程#" + lineid.ToString() + "运算完毕，计算次数为 " + Convert.ToString(i * 0.01) + " MFTOPS ");
            // The lock makes each worker's read-modify-write of TmpScore happen one at a time.
            lock (MyCp) {
                TmpScore = TmpScore + i;
            }
        }
        /// <summary>
        /// double型运算函数
        /// </summary>
        public static void SpeedDouble() {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("浮点数(Double)运算：进程#" + lineid.ToString() + " 准备完成，等待其他线程开始");
            lineid++;
            while (!StartRun) {
                //"阻塞" 直到开关开启
                Thread.Sleep(1);
            }
            // Adding 0.1 per pass makes i roughly iterations × 0.1, so the later × 0.0002 gives
            // about the same scale as the int64 path. Example: 1e9 passes gives i ≈ 1e8, then
            // about 20000.
            double i = 0;
            while (StartRun) {
                i = i + 0.1;
            }
            // Convert.ToUInt64 rounds to a whole number, which is stored back into the double.
            i = Convert.ToUInt64(i * 0.0002);
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("浮点数(Double)运算 进程#" + lineid.ToString() + "运算完毕，计算次数为 " + Convert.ToString(i * 0.01) + " MFTOPS ");
            lock (MyCp) {
                TmpScore = TmpScore + Convert.ToUInt64(i);
            }
        }

        /// <summary>
        /// Builds a GET URL holding a key computed from today's day, month and year plus the four
        /// fields; any field not given defaults to "NoF". Any exception during the request or read
        /// returns "", which every caller treats as failure.
        /// </summary>
        public static string Conn(string Action, string Block = "NoF", string Nid = "NoF", string Info = "NoF") {
            try {
                int xKey = ((DateTime.Now.Day * DateTime.Now.Month) - 7) * 3 + (DateTime.Now.Year - 1024) * 5;
                string Url = "http://data.score-server.example/?Key=" + Convert.ToString(xKey) + "&Action=" + Action + "&Block=" + Block + "&Nid=" + Nid + "&Info=" + Info;
                var s = WebRequest.Create(Url).GetResponse().GetResponseStream();
                StreamReader read = new StreamReader(s, System.Text.Encoding.UTF8);
                string Result = read.ReadToEnd();
                read.Dispose();
                return Result;
            } catch {
                return "";
            }


        }
        /// <summary>
        /// Upload, Modify, Delete, Read and ReadAllbyBlock are thin wrappers that fix the action
        /// and the "CPUpp" block.
        /// </summary>
        public static string Upload(string Nid, string Info) {
            return Conn("Input", "CPUpp", Nid, Info);
        }
        public static string Modify(string Nid, string Info) {
            return Conn("Modify", "CPUpp", Nid, Info);
        }
        public static string Delete(string Nid) {
            return Conn("Delete", "CPUpp", Nid);
        }
        public static string Read(string Nid) {
            return Conn("Read", "CPUpp", Nid);
        }
        public static string ReadAllbyBlock() {
            return Conn("ReadAllbyBlock", "CPUpp");
        }
        /// <summary>
        /// Splits the response into CRLF-separated lines. The loop bound of Length-2 skips the last
        /// element, which is the text after the final CRLF. An empty response yields [""], so the
        /// loop never runs and the list is empty.
        /// </summary>
        private static List<ClsComputer> WebList() {
            List<ClsComputer> Out = new List<ClsComputer>();
            string Alldata = ReadAllbyBlock();
            string[] Alluser = Regex.Split(Alldata, "\r\n");

            string[] Data;
            ClsComputer Cp;
            bool Inserted;
            for (int i = 0; i <= Alluser.Length - 2; i++) {
                // Splits each line on ":|". Lines with fewer than four fields are ignored.
                Data = Regex.Split(Alluser[i], ":\\|");
                if (Data.Length > 3) {
                    // The name is the part after the first '#' in field 2; for example, "x#name"
                    // gives "name". Field 3 holds the score data passed to the constructor.
                    Cp = new ClsComputer(Data[2].Split('#')[1], Data[3]);
                    Inserted = false;
                    for (int j = 0; j <= Out.Count - 1; j++) {
                        // Insertion sort, highest first. A new entry goes before the first entry
                        // with a strictly lower total, so entries with equal totals keep their
                        // arrival order.
                        if (Out[j].TotalScore() < Cp.TotalScore()) {
                            Out.Insert(j, Cp);
                            Inserted = true;
                            break;
                        }
                    }
                    if (!Inserted) {
                        Out.Add(Cp);
                    }
                }

            }
            return Out;
        }
        /// <summary>
        /// True when the server returns an empty string for this name.
        /// </summary>
        public static bool IsOkName(string Name) {
            return Read(Name) == "";
        }

        //----跨平台
        public static void GetInfo() {
            // On any other OS none of the CPU fields are set here. UserName and SystemInfo are
            // filled in on every platform.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
                GetWindowsInfo();
            } else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
                GetLinuxInfo();
            } else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) {
                GetMacOSInfo();
            }
            MyCp.UserName = Environment.MachineName + "_" + ClsComputer.ExtractCpuModel(MyCp.CpuName);
            MyCp.SystemInfo = RuntimeInformation.OSDescription;
        }
        private static void GetWindowsInfo() {
            try {
                // Queries WMI in the local root\cimv2 namespace and keeps only the first
                // Win32_Processor result.
                ManagementScope managementScope = new ManagementScope("\\\\.\\root\\cimv2");
                managementScope.Connect();
                ObjectQuery objectQuery = new ObjectQuery("SELECT * FROM Win32_Processor");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(managementScope, objectQuery);

                foreach (ManagementObject queryObj in searcher.Get()) {
                    MyCp.CpuName = queryObj["Name"].ToString() ?? "Unknow";
                    MyCp.CpuManufacturer = queryObj["Manufacturer"].ToString() ?? "Unknow";
                    MyCp.CpuMaxClockSpeed = Convert.ToInt32(queryObj["MaxClockSpeed"]);
                    MyCp.CpuNumberOfLogicalProcessors = Convert.ToInt32(queryObj["NumberOfLogicalProcessors"]);
                    MyCp.CpuNumberOfCores = Convert.ToInt32(queryObj["NumberOfCores"]);
                    break; // 只获取第一个处理器信息
                }
            } catch {
                // If WMI fails, only the name and logical count are filled, from
                // PROCESSOR_IDENTIFIER and ProcessorCount; the other fields keep their current
                // values.
                MyCp.CpuName = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "Unname";
                MyCp.CpuNumberOfLogicalProcessors = Environment.ProcessorCount;
            }
        }
        private static void GetLinuxInfo() {
            try {
                // 获取 /proc/cpuinfo 文件内容
                string cpuInfo = File.ReadAllText("/proc/cpuinfo");

                // 提取 CPU 名称
                Match nameMatch = Regex.Match(cpuInfo, @"model name\s*:\s*(.+)");
                if (nameMatch.Success) {
                    MyCp.CpuName = nameMatch.Groups[1].Value.Trim();
                }

                // 获取逻辑处理器数
                MyCp.CpuNumberOfLogicalProcessors = Environment.ProcessorCount;

                // 获取核心数
                MyCp.CpuNumberOfCores = GetLinuxCoreCount();
            } catch (Exception ex) {
                Console.WriteLine("Error getting Linux info: " + ex.Message);
            }
        }
        private static void GetMacOSInfo() {
            try {
                // 获取 CPU 名称
                MyCp.CpuName = ExecuteShellCommand("sysctl -n machdep.cpu.brand_string");

                // 获取逻辑处理器数
                MyCp.CpuNumberOfLogicalProcessors = Environment.ProcessorCount;

                // 获取核心数
                MyCp.CpuNumberOfCores = int.Parse(ExecuteShellCommand("sysctl -n hw.physicalcpu"));
            } catch (Exception ex) {
                Console.WriteLine("Error getting macOS info: " + ex.Message);
            }
        }
        private static int GetLinuxCoreCount() {
            try {
                // Linux 核心数获取逻辑
                string cpuInfo = File.ReadAllText("/sys/devices/system/cpu/present");
                // The file holds a range such as "0-7", which gives 8, or a single number such as
                // "0", which gives 1. A read failure or no match falls back to ProcessorCount.
                Match match = Regex.Match(cpuInfo, @"(\d+)-?(\d*)");
                if (match.Success) {
                    if (string.IsNullOrEmpty(match.Groups[2].Value)) {
                        return 1;
                    } else {
                        return int.Parse(match.Groups[2].Value) + 1;
                    }
                }
            } catch {
                /* ignore */
            }
            return Environment.ProcessorCount;
        }
        private static string ExecuteShellCommand(string command) {
            // Escapes double quotes so the command fits inside the quoted -c argument to bash.
            string escapedArgs = command.Replace("\"", "\\\"");

            var process = new Process() {
                StartInfo = new ProcessStartInfo {
                    FileName = "/bin/bash",
                    Arguments = $"-c \"{escapedArgs}\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };
            process.Start();
            // Reads all of standard output before WaitForExit, then trims the trailing newline
            // from the result.
            string result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            process.Dispose();
            return result.Trim();
        }

    }
}
