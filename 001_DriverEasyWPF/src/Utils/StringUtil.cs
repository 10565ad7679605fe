using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DriverEasyWPF.Utils
{
    public static class StringUtil
    {
        /// <summary>
        /// Cuts each item longer than maxLength to maxLength characters and appends flag to it;
        /// shorter items are kept as they are.
        /// </summary>
        public static List<string> AppendFlagToArrayItem(string[] items, int maxLength, string flag)
        {
            List<string> result = new List<string>();
            foreach (string item in items)
            {
                result.Add(item.Length > maxLength ? item.Substring(0, maxLength) + flag : item);
            }
            return result;
        }

        /// <summary>
        /// Replaces each run of spaces with a single space.
        /// </summary>
        public static string MergeSpace(string text)
        {
            return Regex.Replace(text, " {2,}", " ");
        }
    }
}
