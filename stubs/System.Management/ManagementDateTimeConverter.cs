// Stand-in for WMI (System.Management) under Mono, whose own assembly throws NotImplementedException.
// ManagementDateTimeConverter.ToDateTime: reads a WMI (DMTF) datetime, yyyyMMddHHmmss.ffffff followed
// by a sign and the offset from UTC in minutes (e.g. 20240105123456.000000+000), into local time, as
// Computer/Video.cs does with DriverDate. A field written as asterisks is taken as not given (year 1,
// month and day 1, the rest 0; with no offset the time is taken as local). Other text throws
// ArgumentOutOfRangeException.
using System.Globalization;

namespace System.Management
{
    public sealed class ManagementDateTimeConverter
    {
        private ManagementDateTimeConverter()
        {
        }

        public static DateTime ToDateTime(string dmtfDate)
        {
            if (dmtfDate == null)
            {
                throw new ArgumentOutOfRangeException("dmtfDate");
            }
            string text = dmtfDate.Trim();
            if (text.Length != 25 || text[14] != '.' || (text[21] != '+' && text[21] != '-'))
            {
                throw new ArgumentOutOfRangeException("dmtfDate", "Not a WMI datetime: " + dmtfDate);
            }
            try
            {
                int year = Field(text, 0, 4, 1);
                int month = Field(text, 4, 2, 1);
                int day = Field(text, 6, 2, 1);
                int hour = Field(text, 8, 2, 0);
                int minute = Field(text, 10, 2, 0);
                int second = Field(text, 12, 2, 0);
                int microseconds = Field(text, 15, 6, 0);
                DateTime time = new DateTime(year, month, day, hour, minute, second).AddTicks(microseconds * 10L);
                if (text.Substring(22, 3) == "***")
                {
                    return DateTime.SpecifyKind(time, DateTimeKind.Local);
                }
                int offset = Field(text, 22, 3, 0) * (text[21] == '-' ? -1 : 1);
                DateTime utc = DateTime.SpecifyKind(time.AddMinutes(-offset), DateTimeKind.Utc);
                return utc.ToLocalTime();
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ArgumentOutOfRangeException("Not a WMI datetime: " + dmtfDate, e);
            }
        }

        private static int Field(string text, int start, int length, int missing)
        {
            string field = text.Substring(start, length);
            if (field == new string('*', length))
            {
                return missing;
            }
            return int.Parse(field, NumberStyles.None, CultureInfo.InvariantCulture);
        }
    }
}
