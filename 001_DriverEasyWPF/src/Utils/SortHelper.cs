/*
 * Two string comparers that reverse the natural order so sorts come out descending. One compares
 * the raw strings; the other parses each string as a US-format month/day/year date and compares
 * the dates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DriverEasyWPF.Utils
{
    /// <summary>
    /// 降序比较类，用于字符串
    /// </summary>
    public class IntegerDecreaseComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            //降序
            int i = x.CompareTo(y);
            // Negating flips the sign, so "b" before "a" yields a negative and sorts first.
            return -i;
        }
    }

    /// <summary>
    /// 比较日期降序
    /// </summary>
    public class StringDateDecreaseComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            string[] formats = { "MM/dd/yyyy" };//日期格式
            // ParseExact throws on text not matching MM/dd/yyyy, so one malformed entry aborts the
            // whole sort.
            var date1 = DateTime.ParseExact(x, formats, new CultureInfo("en-US"), DateTimeStyles.None);
            var date2 = DateTime.ParseExact(y, formats, new CultureInfo("en-US"), DateTimeStyles.None);
            //降序
            int i = date1.CompareTo(date2);
            return -i;
        }
    }
}
