/*
 * Works out, from a Windows driver INF file, which files an install section copies and where each
 * one comes from on the source media. Single values go through the Win32 profile API and are then
 * cleaned: the comment is stripped, one %token% is replaced from [Strings], and surrounding quotes
 * are trimmed. Section scans reopen the file with a StreamReader on every call. GetInstallFiles
 * gathers CopyFiles entries, expands list sections into InstallFile items, and then fills each
 * item from SourceDisksFiles and then SourceDisksNames, in that order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Belrario.Driver.Core.Install;

partial class InfParser
{
    private string filePath;

    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

    [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
    private static extern long WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

    public InfParser(string filePath)
    {
        this.filePath = filePath;
    }

    public string ReadValue(string section, string key)
    {
        // The 255-character buffer caps what the API returns, so a longer value comes back cut
        // short; a missing key yields the default "".
        StringBuilder stringBuilder = new StringBuilder(255);
        InfParser.GetPrivateProfileString(section, key, "", stringBuilder, 255, this.filePath);
        string text = stringBuilder.ToString();
        // The comment is stripped before substitution and the quotes are trimmed last, so `
        // "%Disk%" ;c ` becomes `"%Disk%"`, then `"` + value + `"`, then just the value.
        text = this.StripComment(text);
        text = this.ReplaceStringVariable(text);
        text = this.TrimQuotes(text.Trim());
        return text;
    }

    public string ReadSectionText(string section)
    {
        // The match is a case-insensitive prefix test on the trimmed line, so "[Foo]" finds "
        // [foo] ;x" but not "[Foo.nt]".
        section = "[" + section + "]";
        StringBuilder stringBuilder = new StringBuilder();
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
            // If the header is never found, the first loop stops at end of file and this read also
            // returns null, so the result is empty.
            text = streamReader.ReadLine();
            // Collection ends at the next line starting with '[', which is the next section
            // header.
            while (text != null && !text.Trim().StartsWith("["))
            {
                // The emptiness test is on the untrimmed line, so a line of only spaces passes and
                // adds an empty line to the output.
                if (!string.IsNullOrEmpty(text) && !text.Trim().StartsWith(";"))
                {
                    stringBuilder.AppendLine(text.Trim());
                }
                text = streamReader.ReadLine();
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// 判断Inf文件里是否有[Manufacturer]段
    /// </summary>
    public bool HasManufacturerSection()
    {
        return this.HasSection("Manufacturer");
    }

    /// <summary>
    /// Strings中有用到%%的，替换成实际的值。%%只能包含1个。
    /// </summary>
    public string ReplaceStringVariable(string value)
    {
        // Only a value that splits into exactly three parts is substituted; "%DiskName%" gives "",
        // "DiskName", "" and is looked up in [Strings]. A value with no '%' or with two pairs is
        // returned unchanged. The lookup goes through ReadValue, which cleans the looked-up value
        // the same way.
        if (value.Contains("%"))
        {
            string[] array = value.Split(new char[]
            {
                '%'
            });
            if (array.Length == 3)
            {
                return array[0].Trim() + this.ReadValue("Strings", array[1]) + array[2].Trim();
            }
        }
        return value;
    }

    /// <summary>
    /// Strings中用""括起来的，去掉""
    /// </summary>
    public string TrimQuotes(string value)
    {
        if (value.StartsWith("\"") && value.EndsWith("\""))
        {
            value = value.Substring(1, value.Length - 2).Trim();
        }
        return value;
    }

    /// <summary>
    /// file=value ;comment，截取注释。
    /// </summary>
    public string StripComment(string value)
    {
        // Everything from the first ';' onward is dropped and the rest is trimmed; a value without
        // ';' is only trimmed.
        if (value.Contains(";"))
        {
            return value.Substring(0, value.IndexOf(";")).Trim();
        }
        return value.Trim();
    }

    public bool HasSection(string section)
    {
        bool result = false;
        section = "[" + section + "]";
        using (StreamReader streamReader = new StreamReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
        {
            string text = streamReader.ReadLine();
            while (text != null)
            {
                // Unlike ReadSectionText, the line is not trimmed first, so an indented header is
                // not found.
                if (text.StartsWith(section, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                    break;
                }
                text = streamReader.ReadLine();
            }
        }
        return result;
    }

    private string ReadMultiValue(string section, string key)
    {
        // Gathers every value of a key, because a key may be repeated; CopyFiles=A and
        // CopyFiles=B,@c.sys give "A,B,@c.sys".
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
                    // Only the text between the first and second '=' is kept as the value.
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

    public string GetDecoratedSectionName(string section, string platform)
    {
        // The most specific name wins; for "Install" and platform "amd64" it tries
        // "Install.ntamd64", then "Install.nt", then "Install".
        if (this.HasSection(section + ".nt" + platform))
        {
            return section + ".nt" + platform;
        }
        if (this.HasSection(section + ".nt"))
        {
            return section + ".nt";
        }
        return section;
    }

    public IList<InstallFile> GetInstallFiles(string installSection, string platform)
    {
        List<InstallFile> list = new List<InstallFile>();
        string copyFiles = this.ReadMultiValue(installSection, "CopyFiles");
        this.AddCopyFiles(list, copyFiles);
        // The co-installer section name is built from the name passed in, so for "Install.ntamd64"
        // it reads "Install.ntamd64.CoInstallers".
        copyFiles = this.ReadMultiValue(installSection + ".CoInstallers", "CopyFiles");
        this.AddCopyFiles(list, copyFiles);
        using (List<InstallFile>.Enumerator enumerator = list.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                InstallFile current = enumerator.Current;
                // FillSourceDisksFile sets DiskId, which FillSourceDisksName then looks up, so the
                // two calls must stay in this order.
                this.FillSourceDisksFile(current, platform);
                this.FillSourceDisksName(current, platform);
            }
        }
        return list;
    }

    private void AddCopyFiles(List<InstallFile> files, string copyFiles)
    {
        // A null or empty CopyFiles value adds nothing.
        if (!string.IsNullOrEmpty(copyFiles))
        {
            string[] array = copyFiles.Split(new char[]
            {
                ','
            });
            for (int i = 0; i < array.Length; i++)
            {
                string text = array[i];
                // A CopyFiles entry starting with '@' names a single file directly; anything else
                // names a file-list section to read. The test runs on the trimmed entry, so " @x"
                // is treated as a single file.
                if (text.Trim().StartsWith("@"))
                {
                    files.Add(new InstallFile(text.Trim().Substring(1)));
                }
                else
                {
                    List<InstallFile> collection = this.ReadFileList(text.Trim());
                    files.AddRange(collection);
                }
            }
        }
    }

    /// <summary>
    /// Each non-empty line left after comment stripping becomes one InstallFile, built from the
    /// whole line after a single %token% substitution.
    /// </summary>
    private List<InstallFile> ReadFileList(string section)
    {
        List<InstallFile> list = new List<InstallFile>();
        using (StringReader stringReader = new StringReader(this.ReadSectionText(section)))
        {
            string text = stringReader.ReadLine();
            while (text != null)
            {
                text = this.StripComment(text).Trim();
                if (string.IsNullOrEmpty(text))
                {
                    text = stringReader.ReadLine();
                }
                else
                {
                    text = this.ReplaceStringVariable(text);
                    InstallFile item = new InstallFile(text);
                    list.Add(item);
                    text = stringReader.ReadLine();
                }
            }
        }
        return list;
    }

    private void FillSourceDisksFile(InstallFile installFile, string platform)
    {
        // The platform section SourceDisksFiles.<platform> is tried first, then the plain one. The
        // value "1,drivers" gives DiskId "1" and SubDir "drivers". When neither section has the
        // file, splitting "" leaves DiskId "" and SubDir "".
        string text = this.ReadValue("SourceDisksFiles." + platform, installFile.SourceFileName);
        if (string.IsNullOrEmpty(text))
        {
            text = this.ReadValue("SourceDisksFiles", installFile.SourceFileName);
        }
        string[] array = text.Split(new char[]
        {
            ','
        });
        installFile.DiskId = array[0].Trim();
        installFile.SubDir = string.Empty;
        if (array.Length > 1)
        {
            installFile.SubDir = array[1].Trim();
        }
    }

    private void FillSourceDisksName(InstallFile installFile, string platform)
    {
        // Field 1 is taken as the tag or cab file and field 3 as the path. `1 =
        // Disk1,disk1.tag,,.\x64` gives "disk1.tag" and ".\x64".
        string text = this.ReadValue("SourceDisksNames." + platform, installFile.DiskId);
        if (string.IsNullOrEmpty(text))
        {
            text = this.ReadValue("SourceDisksNames", installFile.DiskId);
        }
        string[] array = text.Split(new char[]
        {
            ','
        });
        string tagOrCabFile = string.Empty;
        string sourceDiskPath = string.Empty;
        if (array.Length > 1)
        {
            tagOrCabFile = array[1].Trim();
        }
        if (array.Length > 3)
        {
            sourceDiskPath = array[3].Trim();
        }
        // TrimQuotes changes the path only when it both starts and ends with a quote.
        if (sourceDiskPath.StartsWith("\""))
        {
            sourceDiskPath = this.TrimQuotes(sourceDiskPath);
        }
        // A dot-prefixed relative path is cut at its first backslash, so ".\x64" becomes "\x64";
        // other paths are kept as they are.
        if (!string.IsNullOrEmpty(sourceDiskPath) && sourceDiskPath.StartsWith(".") && sourceDiskPath.IndexOf('\\') >= 0)
        {
            sourceDiskPath = sourceDiskPath.Substring(sourceDiskPath.IndexOf('\\'));
        }
        installFile.TagOrCabFile = tagOrCabFile;
        installFile.SourceDiskPath = sourceDiskPath;
    }
}
