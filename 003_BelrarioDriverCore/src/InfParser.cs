using System;

/// <summary>
/// The names under which the core's INF readers call InfParser (InfFileParser.cs).
/// </summary>
partial class InfParser
{
    public string GetValue(string section, string key)
    {
        return this.ReadValue(section, key);
    }

    public string GetString(string section, string key)
    {
        return this.ReadValue(section, key);
    }

    /// <summary>
    /// All values of a key that the section repeats, such as CopyFiles, joined by commas.
    /// </summary>
    public string GetFullValue(string section, string key)
    {
        return this.ReadMultiValue(section, key);
    }

    /// <summary>
    /// The lines of a section given with its brackets, as "[DestinationDirs]".
    /// </summary>
    public string GetSection(string sectionHeader)
    {
        return this.ReadSectionText(sectionHeader.Trim().TrimStart('[').TrimEnd(']'));
    }

    public string GetSectionContent(string section)
    {
        return this.ReadSectionText(section);
    }

    public string DelComment(string line)
    {
        return this.StripComment(line);
    }

    /// <summary>
    /// Drops the fields after the second comma: "a.sys,b.sys,,0x4000" gives "a.sys,b.sys".
    /// </summary>
    public string DelExtAttr(string line)
    {
        string[] fields = line.Split(',');
        if (fields.Length <= 2)
        {
            return line;
        }
        return (fields[0] + "," + fields[1]).TrimEnd(',', ' ');
    }

    /// <summary>
    /// A value without its comment, surrounding blanks and quotes.
    /// </summary>
    public string GetValueNoSpecialSymbols(string value)
    {
        return this.TrimQuotes(this.StripComment(value));
    }

    /// <summary>
    /// A %token% replaced by its value in [Strings].
    /// </summary>
    public string GetValueFromStringsSections(string value)
    {
        return this.ReplaceStringVariable(value);
    }

    public string ConvertTextToString(string value)
    {
        return this.TrimQuotes(value.Trim());
    }

    /// <summary>
    /// A models section listed without a decoration is read as well as the decorated ones.
    /// </summary>
    public bool IsNeedAddOSVersion(string modelSection)
    {
        return this.HasSection(modelSection);
    }

    /// <summary>
    /// A primary (device) INF has a [Manufacturer] section.
    /// </summary>
    public bool IsPrimary()
    {
        return this.HasManufacturerSection();
    }

    public string GetMatchedModelSectionName(string section, string architecture)
    {
        return this.GetDecoratedSectionName(section, architecture);
    }
}
