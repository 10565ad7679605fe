/*
 * Reads values from an INF file at a fixed path, combining Win32 profile-string calls with its own
 * line-by-line scanning. GetValue uses GetPrivateProfileString, then strips a trailing ; comment,
 * replaces one %token% from [Strings] and removes surrounding quotes. GetValueEx and
 * GetSectionValue instead scan the raw text for a section header and collect lines up to the next
 * header. GetHardwareIds follows [Manufacturer] into each model section and gathers lower-cased
 * hardware IDs, and the cleanup helpers are also called from InfFile.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Belrario.Driver.Backup
{
    /// <summary>
    /// 解释INF
    /// </summary>
    internal class InfReader
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filapath);  //INI

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath); //INI

        //ex.仅索引到第一个出现的项目row,外部为索引准备
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern uint GetPrivateProfileSection(string lpAppName, IntPtr lpReturnedString, uint nSize, string lpFileName);

        public InfReader(string infFilePath)
        {
            path = infFilePath;
        }

        private String path;

        public string GetValue(string Section, string Key)
        {
            //ret参数带回系统的返回字串，使用Stringbuilder对象 
            StringBuilder ret = new StringBuilder(255);

            // The 255-character buffer cuts off longer values. A missing file, section or key
            // yields the empty default.
            GetPrivateProfileString(Section, Key, "", ret, 255, path);

            string value = ret.ToString();
            // Order matters here. For example, Name = %Disk1% ; note becomes %Disk1%, then the
            // [Strings] value of Disk1, then loses its quotes. The [Strings] lookup itself goes
            // back through GetValue, so nested tokens resolve recursively.
            value = RemoveComment(value);
            value = GetStringVariantValue(value);
            value = RemoveQuotes(value);
            return value;
        }

        public void WriteValue(String Section, String Key, String Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        /// <summary>
        /// 返回Section下的Key全部内容
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string GetValueEx(string Section, string Key)
        {
            // The header must start the line, compared without trimming and ignoring case.
            string section = "[" + Section + "]";
            List<string> rows = new List<string>();

            using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                string sLine = sr.ReadLine();
                while (sLine != null)
                {
                    if (sLine.StartsWith(section, StringComparison.OrdinalIgnoreCase) == true)
                    {

                        sLine = sr.ReadLine();
                        while ((sLine != null) && (sLine.Trim().StartsWith("[") == false))
                        {
                            // Every Key= line in the section contributes its value, so repeated
                            // CopyFiles lines add up. For example, CopyFiles=A and
                            // CopyFiles=@b.sys give A,@b.sys. Unlike GetValue, no [Strings]
                            // substitution or quote removal is applied.
                            if (!string.IsNullOrEmpty(sLine.Trim()) && !sLine.Trim().StartsWith(";") && sLine.Contains("="))
                            {
                                string str = RemoveComment(sLine);
                                string[] strs = str.Split('=');
                                if (strs.Length > 1 && strs[0].Trim().Equals(Key, StringComparison.OrdinalIgnoreCase))
                                {
                                    rows.Add(strs[1].Trim());
                                }
                            }

                            sLine = sr.ReadLine();
                        }

                        // Only the first section with this header is read.
                        break;
                    }

                    sLine = sr.ReadLine();
                }
            }

            return string.Join(",", rows.ToArray());
        }

        /// <summary>
        /// 返回Section下的值
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public string GetSectionValue(string section)
        {
            StringBuilder sb = new StringBuilder();

            using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Unlike GetValueEx, the line is trimmed before matching. Lines come back
                    // trimmed, one per line, with whole-line ; comments dropped but inline
                    // comments kept for the caller to strip.
                    if (line.Trim().StartsWith(section, StringComparison.OrdinalIgnoreCase) == true)
                    {

                        line = sr.ReadLine();
                        while ((line != null) && (line.Trim().StartsWith("[") == false))
                        {
                            if (!string.IsNullOrEmpty(line.Trim()) && !line.Trim().StartsWith(";"))
                            {
                                sb.AppendLine(line.Trim());
                            }

                            line = sr.ReadLine();
                        }

                        break;
                    }

                    line = sr.ReadLine();
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 返回指定Section下全部信息
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="section">键-值信息，（指定Section下）</param>
        /// <returns></returns>
        public bool GetPrivateProfileSection(string appName, out string[] section)
        {
            // Stays null on every failure path.
            section = null;

            if (!File.Exists(path))
            {
                return false;
            }

            // This is a character count used for nSize, and the allocation is sized in bytes from
            // it. Returning nSize-2 means the section was truncated and is
            // reported as failure.
            uint MAX_BUFFER = 32767;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem((int)MAX_BUFFER * Marshal.SystemDefaultCharSize);
            uint bytesReturned = GetPrivateProfileSection(appName, pReturnedString, MAX_BUFFER, path);
            if (bytesReturned == MAX_BUFFER - 2 || bytesReturned == 0)
            {
                Marshal.FreeCoTaskMem(pReturnedString);
                return false;
            }

            // The count excludes the last terminator. For a buffer a=1\0b=2\0\0 the call returns
            // 8, the first 7 characters are taken, and the split gives a=1 and b=2. The buffer is
            // freed on both success and failure.
            string returnedString = Marshal.PtrToStringAuto(pReturnedString, (int)bytesReturned - 1);
            section = returnedString.Split('\0');
            Marshal.FreeCoTaskMem(pReturnedString);

            return true;
        }

        /// <summary>
        /// 返回INF是否是针对设备安装，通过判断知否为[Manufacturer]
        /// 去除ReadINI.GetStringVariantValue(infFilePath, "Version", "Class")不准确问题
        /// </summary>
        /// <returns></returns>
        public bool IsDeviceInf()
        {
            bool flag = false;
            string section = "[Manufacturer]";
            using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                string sLine = sr.ReadLine();
                while (sLine != null)
                {
                    // Only checks that some line begins with the header (untrimmed,
                    // case-insensitive); the section's contents are not read.
                    if (sLine.StartsWith(section, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        flag = true;
                        break;
                    }

                    sLine = sr.ReadLine();
                }
            }
            return flag;
        }

        /// <summary>
        /// 获取变量值,must be between percentage
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string GetStringVariantValue(string str)
        {
            // Exactly one pair splits into three parts, for example %Disk1%.sys gives empty, Disk1
            // and .sys, and the middle is resolved through [Strings]. Three or more % signs throw
            // ArgumentOutOfRangeException. A lone % leaves the string unchanged.
            if (str.Contains("%"))
            {
                string[] strs = str.Split('%');
                if (strs.Length > 3)
                {
                    throw new ArgumentOutOfRangeException(str + " 中有超过一对%号，无法判断其中是否有String变量。");
                }
                else if (strs.Length == 3)
                {
                    return strs[0] + GetValue("Strings", strs[1]) + strs[2];
                }
            }

            return str;
        }

        /// <summary>
        /// 去除双引号“”
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public string RemoveQuotes(string val)
        {
            // Strips one outer pair only when both ends are double quotes; inner quotes stay.
            if (val.StartsWith("\"") && val.EndsWith("\""))
            {
                val = val.Substring(1, val.Length - 2);
            }

            return val;
        }

        /// <summary>
        /// 去除注释
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string RemoveComment(string str)
        {
            // Everything from the first ; on is dropped, even inside quotes, and the rest is
            // trimmed.
            if (str.Contains(";"))
            {
                return str.Substring(0, str.IndexOf(';')).Trim();
            }
            else
            {
                return str.Trim();
            }
        }

        /// <summary>
        /// 获取指定Model Section下的硬件ID
        /// </summary>
        /// <param name="HardwareIds"></param>
        /// <param name="ModleName"></param>
        private void GetModleHardwareIds(List<string> HardwareIds, string ModleName)
        {
            // Model lines have the form desc = install-section, hw-id[, ...]. After the '=', the
            // second comma field is taken as the hardware ID, with its comment removed,
            // lower-cased and added once; lines without '=' are split directly. For example, %Dev%
            // = Inst, PCI\VEN_1002&DEV_4790 adds pci\ven_1002&dev_4790, and a missing section adds
            // nothing.
            string value = GetSectionValue(string.Format("[{0}]", ModleName));
            using (StringReader sr = new StringReader(value))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    string[] strs = null;
                    if (line.Contains("="))
                    {
                        strs = line.Split('=')[1].Split(',');
                    }
                    else
                    {
                        strs = line.Split(',');
                    }

                    if (strs.Length >= 2)
                    {
                        string id = RemoveComment(strs[1]).ToLower().Trim();
                        if (!HardwareIds.Contains(id))
                        {
                            HardwareIds.Add(id);
                        }
                    }

                    line = sr.ReadLine();
                }
            }
        }

        /// <summary>
        /// 示例：
        /// pci\ven_1002&amp;dev_4790
        /// pci\ven_1002&amp;dev_438c&amp;subsys_de001002
        /// pci\ven_197b&amp;dev_2361&amp;subsys_51591558
        /// </summary>
        /// <returns></returns>
        public string[] GetHardwareIds()
        {
            List<string> list = new List<string>();

            // Each [Manufacturer] line names a model section plus optional target decorations. The
            // base name is resolved through [Strings] and stripped of quotes, then the base
            // section and each name.decoration section are scanned. For the example line below,
            // [pnpcd.ntx86] and [pnpcd.ntx86.NTx86.5.1] are read, and the IDs from all sections go
            // into one list without repeats, in first-seen order.
            string value = GetSectionValue("[Manufacturer]");
            using (StringReader sr = new StringReader(value))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    string[] strs = null;
                    if (line.Contains("="))
                    {
                        strs = line.Split('=')[1].Split(',');
                    }
                    else
                    {
                        strs = line.Split(',');
                    }

                    //ex. PROLiNK = pnpcd.ntx86, NTx86.5.1
                    string name = RemoveQuotes(GetStringVariantValue(RemoveComment(strs[0])));
                    GetModleHardwareIds(list, name);
                    for (int i = 1; i < strs.Length; i++)
                    {
                        GetModleHardwareIds(list, string.Format("{0}.{1}", name, RemoveComment(strs[i])));
                    }

                    line = sr.ReadLine();
                }
            }

            return list.ToArray(); ;
        }
    }
}
