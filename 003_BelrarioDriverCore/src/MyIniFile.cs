/*
 * Reads and writes INI-style files, INF files included, through the Win32 profile API and through
 * plain line scans. Single values are stripped of comments, have every %token% expanded from
 * [Strings], and lose their surrounding quotes. Other methods return a section's lines, a
 * key-to-value dictionary, or every value of a repeated key. GetHardwareIds walks [Manufacturer],
 * visits each model section and its decorated variants, and gathers the second comma field of each
 * line there. Every call opens the file anew, so the path is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

class MyIniFile
{
    private string filePath;

    [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
    private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

    [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
    private static extern long WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

    [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSection")]
    private static extern uint GetPrivateProfileSection(string lpAppName, IntPtr lpReturnedString, uint nSize, string lpFileName);

    public MyIniFile(string filePath)
    {
        this.filePath = filePath;
    }

    public string ReadValue(string section, string key)
    {
        // As in the API call's buffer size, values longer than 255 characters come back truncated,
        // and a missing key reads as "".
        StringBuilder stringBuilder = new StringBuilder(255);
        MyIniFile.GetPrivateProfileString(section, key, "", stringBuilder, 255, this.filePath);
        string empty = stringBuilder.ToString();
        empty = this.StripComment(empty);
        // ExpandStringVariables is used here because it handles several %token% pairs in one
        // value.
        empty = this.ExpandStringVariables(empty);
        return this.TrimQuotes(empty);
    }

    public void WriteValue(string section, string key, string value)
    {
        // The value is handed to the API as given, with no quoting or comment handling.
        MyIniFile.WritePrivateProfileString(section, key, value, this.filePath);
    }

    public string ReadMultiValue(string section, string key)
    {
        // The header line is matched untrimmed and case-insensitively; matches from repeated keys
        // are joined with commas.
        string text = "[" + section + "]";
        List<string> list = new List<string>();
        using (StreamReader streamReader = new StreamReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            string text2 = streamReader.ReadLine();
            while (text2 != null)
            {
                if (text2.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                text2 = streamReader.ReadLine();
            }
            text2 = streamReader.ReadLine();
            while (text2 != null && !text2.Trim().StartsWith("["))
            {
                if (!string.IsNullOrEmpty(text2.Trim()) && !text2.Trim().StartsWith(";") && text2.Contains("="))
                {
                    string[] array = this.StripComment(text2).Split(new char[]
                    {
                        '='
                    });
                    if (array.Length > 1 && array[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        list.Add(array[1].Trim());
                    }
                }
                text2 = streamReader.ReadLine();
            }
        }
        return string.Join(",", list.ToArray());
    }

    /// <summary>
    /// The caller must pass the brackets, as GetHardwareIds does with "[Manufacturer]"; lines that
    /// are blank after trimming and ';' comment lines are skipped.
    /// </summary>
    public string ReadSectionText(string sectionHeader)
    {
        StringBuilder stringBuilder = new StringBuilder();
        using (StreamReader streamReader = new StreamReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            string text = streamReader.ReadLine();
            while (text != null)
            {
                if (text.Trim().StartsWith(sectionHeader, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                text = streamReader.ReadLine();
            }
            text = streamReader.ReadLine();
            while (text != null && !text.Trim().StartsWith("["))
            {
                if (!string.IsNullOrEmpty(text.Trim()) && !text.Trim().StartsWith(";"))
                {
                    stringBuilder.AppendLine(text.Trim());
                }
                text = streamReader.ReadLine();
            }
        }
        return stringBuilder.ToString();
    }

    public Dictionary<string, string> ReadSectionDictionary(string section)
    {
        // The brackets are added here, unlike ReadSectionText. Keys compare case-insensitively,
        // and the first occurrence of a key wins.
        section = "[" + section + "]";
        Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        using (StreamReader streamReader = new StreamReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            string text = streamReader.ReadLine();
            while (text != null)
            {
                if (text.Trim().StartsWith(section, StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                text = streamReader.ReadLine();
            }
            text = streamReader.ReadLine();
            while (text != null && !text.Trim().StartsWith("["))
            {
                if (!string.IsNullOrEmpty(text.Trim()) && !text.Trim().StartsWith(";"))
                {
                    string[] array = text.Split(new char[]
                    {
                        '='
                    });
                    // For SourceDisksNames sections the stored value is the normalised path from
                    // field 3. "1 = Disk1,,,.\x64" gives "\x64", "2 = Disk2,,,x86" gives "\x86",
                    // and a line with fewer than four fields gives "".
                    if (section.StartsWith("[SourceDisksNames", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] array2 = this.StripComment(array[1]).Split(new char[]
                        {
                            ','
                        });
                        string text2 = string.Empty;
                        if (array2.Length > 3)
                        {
                            text2 = array2[3].Trim();
                        }
                        if (text2.StartsWith("\""))
                        {
                            text2 = this.TrimQuotes(text2);
                        }
                        if (!string.IsNullOrEmpty(text2) && text2.StartsWith(".") && text2.IndexOf('\\') >= 0)
                        {
                            text2 = text2.Substring(text2.IndexOf('\\'));
                        }
                        // A leading backslash is ensured so that every non-empty path starts with
                        // '\'.
                        if (!string.IsNullOrEmpty(text2) && !text2.StartsWith("\\"))
                        {
                            text2 = "\\" + text2;
                        }
                        if (!dictionary.ContainsKey(array[0].Trim()))
                        {
                            dictionary.Add(array[0].Trim(), text2);
                        }
                    }
                    else
                    {
                        // A line with no '=' has no array[1], so its value is taken as empty.
                        string value = (array.Length > 1 ? array[1] : string.Empty).Split(new char[]
                        {
                            ';'
                        })[0].Trim();
                        if (!dictionary.ContainsKey(array[0].Trim()))
                        {
                            dictionary.Add(array[0].Trim(), value);
                        }
                    }
                }
                text = streamReader.ReadLine();
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Fields are neither trimmed nor dropped, so "a, b,," gives "a", " b", "" and "".
    /// </summary>
    public List<string> SplitByComma(string value)
    {
        List<string> list = new List<string>();
        string[] array = value.Split(new char[]
        {
            ','
        });
        foreach (string item in array)
        {
            list.Add(item);
        }
        return list;
    }

    public bool TryReadSection(string section, out string[] lines)
    {
        lines = null;
        bool result;
        if (!File.Exists(this.filePath))
        {
            result = false;
        }
        else
        {
            // The 32767-byte unmanaged buffer is freed on both branches below.
            IntPtr buffer = Marshal.AllocCoTaskMem(32767);
            uint num = MyIniFile.GetPrivateProfileSection(section, buffer, 32767u, this.filePath);
            // The API returns the buffer size minus two when the section does not fit, so 32765 is
            // treated as failure. A return of 0 means the section is missing or empty.
            if (num != 32765u && num != 0u)
            {
                // The buffer holds NUL-terminated key=value strings plus a final NUL.
                // "a=1\0b=2\0\0" returns 8, so 7 characters are read, and splitting on '\0' gives
                // "a=1" and "b=2".
                string source = Marshal.PtrToStringAnsi(buffer, (int)(num - 1u));
                lines = source.Split(new char[1]);
                Marshal.FreeCoTaskMem(buffer);
                result = true;
            }
            else
            {
                Marshal.FreeCoTaskMem(buffer);
                result = false;
            }
        }
        return result;
    }

    public bool HasManufacturerSection()
    {
        bool result = false;
        string text = "[Manufacturer]";
        using (StreamReader streamReader = new StreamReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            string text2 = streamReader.ReadLine();
            while (text2 != null)
            {
                // Only an unindented "[Manufacturer]" line counts, compared case-insensitively.
                if (text2.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                    break;
                }
                text2 = streamReader.ReadLine();
            }
        }
        return result;
    }

    /// <summary>
    /// 将%xxx%形式的字符串转换为[Strings]段中的实际值
    /// </summary>
    public string ReplaceStringVariable(string value)
    {
        if (value.Contains("%"))
        {
            string[] array = value.Split(new char[]
            {
                '%'
            });
            // "a%b%c%d%e" splits into five parts and throws, so this method accepts at most one
            // %token%.
            if (array.Length > 3)
            {
                throw new ArgumentOutOfRangeException(value + " 中有超过一对%号，无法判断其中是否有String变量。");
            }
            if (array.Length == 3)
            {
                return array[0] + this.ReadValue("Strings", array[1]) + array[2];
            }
        }
        return value;
    }

    public string ExpandStringVariables(string value)
    {
        if (value.Contains("%"))
        {
            string[] array = value.Split(new char[]
            {
                '%'
            });
            // Odd-index parts are token names and even-index parts are literal text. "%A%-%B%"
            // splits to "", "A", "-", "B", "", and the loop over 1 to 3 builds value(A) + "-" +
            // value(B). The first and last parts are appended outside the loop.
            if (array.Length > 3)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(array.First());
                for (int i = 1; i < array.Length - 1; i++)
                {
                    if (i % 2 == 0)
                    {
                        stringBuilder.Append(array[i]);
                    }
                    else
                    {
                        stringBuilder.Append(this.ReadValue("Strings", array[i]));
                    }
                }
                stringBuilder.Append(array.Last());
                value = stringBuilder.ToString().Trim();
            }
            // The three-part case returns here; the many-part case has already rebuilt value and
            // falls through to the final return.
            if (array.Length == 3)
            {
                return array[0] + this.ReadValue("Strings", array[1]) + array[2];
            }
        }
        return value;
    }

    public string TrimQuotes(string value)
    {
        if (value.StartsWith("\"") && value.EndsWith("\""))
        {
            value = value.Substring(1, value.Length - 2);
        }
        return value;
    }

    public string StripComment(string value)
    {
        if (value.Contains(";"))
        {
            return value.Substring(0, value.IndexOf(";")).Trim();
        }
        return value.Trim();
    }

    /// <summary>
    /// For each line of a model section, the right side of '=' is split on commas and field 1 is
    /// taken as the hardware id. "Dev = Sec, USB\Device1, USB\Device2" adds "usb\device1", stored
    /// lowercased and trimmed.
    /// </summary>
    private void AddHardwareIds(List<string> hardwareIds, string section)
    {
        using (StringReader stringReader = new StringReader(this.ReadSectionText(string.Format("[{0}]", section))))
        {
            string text = stringReader.ReadLine();
            while (text != null)
            {
                string[] array = null;
                if (text.Contains("="))
                {
                    array = text.Split(new char[]
                    {
                        '='
                    })[1].Split(new char[]
                    {
                        ','
                    });
                }
                else
                {
                    // A line without '=' is split whole, so its second comma field is used
                    // instead.
                    array = text.Split(new char[]
                    {
                        ','
                    });
                }
                if (array.Length >= 2 && !hardwareIds.Contains(array[1].ToLower()))
                {
                    hardwareIds.Add(array[1].ToLower().Trim());
                }
                text = stringReader.ReadLine();
            }
        }
    }

    /// <summary>
    /// Each [Manufacturer] line names a models section and its decorations. "Name = Models,
    /// NTamd64" visits [Models] and then [Models.NTamd64].
    /// </summary>
    public string[] GetHardwareIds()
    {
        List<string> list = new List<string>();
        using (StringReader stringReader = new StringReader(this.ReadSectionText("[Manufacturer]")))
        {
            string text = stringReader.ReadLine();
            while (text != null)
            {
                string[] array = null;
                if (text.Contains("="))
                {
                    array = text.Split(new char[]
                    {
                        '='
                    })[1].Split(new char[]
                    {
                        ','
                    });
                }
                else
                {
                    array = text.Split(new char[]
                    {
                        ','
                    });
                }
                // The section name may itself be a %token% or quoted, so it is cleaned the same
                // way ReadValue cleans values.
                string text2 = this.TrimQuotes(this.ExpandStringVariables(this.StripComment(array[0])));
                this.AddHardwareIds(list, text2);
                for (int i = 1; i < array.Length; i++)
                {
                    // Each decoration has its comment stripped before being joined to the base
                    // name with a dot.
                    this.AddHardwareIds(list, string.Format("{0}.{1}", text2, this.StripComment(array[i])));
                }
                text = stringReader.ReadLine();
            }
        }
        return list.ToArray();
    }
}
