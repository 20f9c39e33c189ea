/*
 * Holds one machine's benchmark record: five sub-scores, CPU and system details, and a display
 * name. Records travel in two forms. One is a pipe-delimited text line built by ToUpLoad and
 * parsed by the (string, string) constructor. The other is a length-prefixed binary block built by
 * ToBytes and read by the (string, byte[]) constructor. The text parser rebuilds the display name
 * from the given name plus a model token from ExtractCpuModel. TotalScore, ShowUserName and ToShow
 * turn a record into one ranking row.
 */
using System;
using System.Linq;
using System.Text;

using System.Text.RegularExpressions;

namespace CPUppm
{
    internal class ClsComputer
    {
        
        public string UserName;

        

        public string SystemInfo;
        public string CpuName;
        public string CpuManufacturer;
        public int CpuMaxClockSpeed;
        public int CpuNumberOfCores;
        public int CpuNumberOfLogicalProcessors;

        /// <summary>
        /// Five sub-scores. Index 4 is weighted three times in TotalScore and shown tripled in
        /// ToShow.
        /// </summary>
        public int[] Score = new int[5];
        public ClsComputer()
        {
            this.UserName = "Unknown";
            this.SystemInfo = "Unknown";
            this.CpuName = "Unknown";
            this.CpuManufacturer = "Unknown";
            this.CpuMaxClockSpeed = 0;
            this.CpuNumberOfCores = 0;
            this.CpuNumberOfLogicalProcessors = 0;
        }

        public int TotalScore()
        {
            // Only Score[4] is tripled; the sum is then scaled by 0.1 and truncated. For example,
            // 100, 200, 300, 400 and 50 give (1000 + 150) * 0.1 = 115.
            return (int)((this.Score[0] + this.Score[1] + this.Score[2] + this.Score[3] + this.Score[4] * 3) * 0.1);

            
        }

        public string ToUpLoad()
        {

            // Fields 0–4 are scores, 5–7 are text and 8–10 are CPU integers, matching the indices
            // the string constructor reads. UserName is not written. Text fields are joined
            // unescaped, so the parser's indices only line up when none contains '|'.
            return this.Score[0].ToString() + "|" +
                Convert.ToString(this.Score[1]) + "|" +
                Convert.ToString(this.Score[2]) + "|" +
                Convert.ToString(this.Score[3]) + "|" +
                Convert.ToString(this.Score[4]) + "|" +
                this.SystemInfo + "|" +
                this.CpuName.Replace("®", "").Replace("™", "") + "|" +
                CpuManufacturer + "|" +
                Convert.ToString(CpuMaxClockSpeed) + "|" +
                Convert.ToString(CpuNumberOfCores) + "|" +
                Convert.ToString(CpuNumberOfLogicalProcessors);
            
        }

        /// <summary>
        /// Parses a line in ToUpLoad's layout. Fewer than 11 fields, or non-integer text in fields
        /// 0–4 or 8–10, makes the indexing or Convert.ToInt32 throw.
        /// </summary>
        public ClsComputer(string usrname, string DownLoad)
        {

            var fields = DownLoad.Split('|');


            SystemInfo = fields[5];
            CpuName = fields[6];
            CpuManufacturer = fields[7];
            CpuMaxClockSpeed = Convert.ToInt32(fields[8]);
            CpuNumberOfCores = Convert.ToInt32(fields[9]);
            CpuNumberOfLogicalProcessors = Convert.ToInt32(fields[10]);


            // Keeps the text before the first '_', trims it to its last 17 characters and appends
            // "_" plus the model token. For example, "alice_x" with CPU "AMD Ryzen 5 3600X"
            // becomes "alice_R3600X".
            this.UserName = usrname.Split('_')[0];
            if (this.UserName.Length > 17)
            {
                this.UserName = this.UserName.Substring(this.UserName.Length - 17, 17);
            }
            this.UserName = this.UserName + "_" + ExtractCpuModel(this.CpuName);



            this.Score[0] = Convert.ToInt32(fields[0]);
            this.Score[1] = Convert.ToInt32(fields[1]);
            this.Score[2] = Convert.ToInt32(fields[2]);
            this.Score[3] = Convert.ToInt32(fields[3]);
            this.Score[4] = Convert.ToInt32(fields[4]);
        }

        /// <summary>
        /// Writes the scores, then the three CPU integers (32 bytes in BitConverter's native byte
        /// order), then each string as a 4-byte length followed by its UTF-8 bytes. UserName is not
        /// included.
        /// </summary>
        public byte[] ToBytes()
        {
            // Fixed scratch buffer. The 44 bytes of integers and prefixes plus all string bytes
            // must fit in 1000, or BlockCopy throws.
            byte[] tmp = new byte[1000];
            int index = 0;

            // 分数 (5 * 4 bytes = 20 bytes)
            Buffer.BlockCopy(BitConverter.GetBytes(Score[0]), 0, tmp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(Score[1]), 0, tmp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(Score[2]), 0, tmp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(Score[3]), 0, tmp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(Score[4]), 0, tmp, index, 4); index += 4;

            // 处理器信息 (3 int fields = 12 bytes)
            Buffer.BlockCopy(BitConverter.GetBytes(this.CpuMaxClockSpeed), 0, tmp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(this.CpuNumberOfCores), 0, tmp, index, 4); index += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(this.CpuNumberOfLogicalProcessors), 0, tmp, index, 4); index += 4;

            // SystemInfo (string)
            byte[] sysInfoBytes = System.Text.Encoding.UTF8.GetBytes(this.SystemInfo);
            Buffer.BlockCopy(BitConverter.GetBytes(sysInfoBytes.Length), 0, tmp, index, 4);
            index += 4;
            Buffer.BlockCopy(sysInfoBytes, 0, tmp, index, sysInfoBytes.Length);
            index += sysInfoBytes.Length;

            // CpuName (string)
            byte[] cpuNameBytes = System.Text.Encoding.UTF8.GetBytes(this.CpuName);
            Buffer.BlockCopy(BitConverter.GetBytes(cpuNameBytes.Length), 0, tmp, index, 4);
            index += 4;
            Buffer.BlockCopy(cpuNameBytes, 0, tmp, index, cpuNameBytes.Length);
            index += cpuNameBytes.Length;

            // CpuManufacturer (string)
            byte[] cpuManufBytes = System.Text.Encoding.UTF8.GetBytes(this.CpuManufacturer);
            Buffer.BlockCopy(BitConverter.GetBytes(cpuManufBytes.Length), 0, tmp, index, 4);
            index += 4;
            Buffer.BlockCopy(cpuManufBytes, 0, tmp, index, cpuManufBytes.Length);
            index += cpuManufBytes.Length;

            // 返回实际长度的数组
            byte[] result = new byte[index];
            Buffer.BlockCopy(tmp, 0, result, 0, index);
            return result;
        }

        /// <summary>
        /// Reads the ToBytes layout from offset 0. Name is stored unchanged, unlike the text
        /// constructor, which rebuilds it.
        /// </summary>
        public ClsComputer(string Name, byte[] data)
        {
            this.UserName = Name;
            this.Score[0] = BitConverter.ToInt32(data, 0);
            this.Score[1] = BitConverter.ToInt32(data, 4);
            this.Score[2] = BitConverter.ToInt32(data, 8);
            this.Score[3] = BitConverter.ToInt32(data, 12);
            this.Score[4] = BitConverter.ToInt32(data, 16);


            CpuMaxClockSpeed = BitConverter.ToInt32(data, 20);
            CpuNumberOfCores = BitConverter.ToInt32(data, 24);
            CpuNumberOfLogicalProcessors = BitConverter.ToInt32(data, 28);

            // The strings start after the eight 4-byte integers.
            int index = 32;

            // SystemInfo
            int sysLen = BitConverter.ToInt32(data, index);
            SystemInfo = System.Text.Encoding.UTF8.GetString(data, index + 4, sysLen);
            index += 4 + sysLen;

            // CpuName
            int nameLen = BitConverter.ToInt32(data, index);
            CpuName = System.Text.Encoding.UTF8.GetString(data, index + 4, nameLen);
            index += 4 + nameLen;

            // CpuManufacturer
            int manufLen = BitConverter.ToInt32(data, index);
            // Last field, so the index is not advanced; any bytes after it are ignored.
            CpuManufacturer = System.Text.Encoding.UTF8.GetString(data, index + 4, manufLen);
        }

        public string ShowUserName()
        {
            string NameShow = this.UserName;
            // Always yields exactly 22 characters: short names are padded with spaces, long ones
            // keep their last 22, so columns align.
            if (NameShow.Length < 22)
            {
                NameShow = NameShow + "                      "; //22 spaces
                return NameShow.Substring(0, 22);
            }
            else
            {
                return NameShow.Substring(NameShow.Length - 22, 22);
            }
        }
        /// <summary>
        /// Scans tokens for one matching the model pattern and prefixes it with a brand letter. For
        /// example, "AMD Ryzen 5 3600X" takes 'A' from "AMD" and matches "3600X", giving "A3600X";
        /// the "alice_R3600X" example above is therefore off, and this trace is the correct one.
        /// </summary>
        public static string ExtractCpuModel(string cpuName)
        {
            if (string.IsNullOrWhiteSpace(cpuName))
                return "Unknown";
            // 先把括号/@ 等符号打散，避免粘连
            string cleaned = Regex.Replace(cpuName, @"[\(\)@]", " ");

            // 拆分
            string[] tokens = cleaned.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // 推断厂商标识（如果称呼里带有 'i' 或 'Ryzen' 等）
            char? brandChar = null;
            // Both lookaheads must hold at the match start: a run of three or more digits ahead,
            // and a letter reachable through digits only. The consumed text is then the maximal
            // run of letters, digits and '-'.
            var regex = new Regex(@"(?=\D*\d{3,}\D*)(?=\d*[A-Za-z]\d*)[A-Za-z0-9-]+");

            foreach (var t in tokens)
            {
                // 1) 先找厂商的简写标记，比如 i5 里的 i，Ryzen 里的 R
                if (t.Length >= 3 &&
                    !t.Equals("CPU", StringComparison.OrdinalIgnoreCase) &&
                    !t.Equals("Core", StringComparison.OrdinalIgnoreCase) &&
                    !t.Equals("Processor", StringComparison.OrdinalIgnoreCase) &&
                    !t.Equals("Gen", StringComparison.OrdinalIgnoreCase))
                {
                    // 采用正则：至少3位数字，至少一位字母，开关是连续字母数字
                    var m = regex.Match(t);
                    // Returns on the first qualifying token. If no brand letter was recorded yet,
                    // the match's own first character is used, so it appears twice.
                    if (m.Success && m.Value.Length >= 4)
                    {
                        if (brandChar == null)
                            brandChar = m.Value[0];
                        return brandChar.ToString() + m.Value;
                    }

                    // 2) 记录首个大写开头的词作为厂商标识
                    if (brandChar == null && char.IsUpper(t[0])) brandChar = t[0];
                }
            }

            // 3) 兜底（早期 CPU，如 Pentium/AMD Athlon 等没有统一型号）
            string fallback = tokens.FirstOrDefault(p => p.Any(char.IsDigit));
            return fallback ?? tokens.FirstOrDefault() ?? "Unknown";
        }


        /// <summary>
        /// Builds one tab-separated ranking row. The last column shows Score[4] tripled, the same
        /// weight TotalScore gives it.
        /// </summary>
        public string ToShow(int No)
        {
            return "No." + Convert.ToString(No)
                + "\t" + this.ShowUserName()
                + "\t\t" + this.TotalScore().ToString()
                + "\t\t" + this.Score[0].ToString()
                + "\t" + this.Score[1].ToString()
                + "\t" + this.Score[2].ToString()
                + "\t" + this.Score[3].ToString()
                + "\t" + Convert.ToString(this.Score[4] * 3);



        }
    }
}
