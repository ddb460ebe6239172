using System;
using DummyStrings;

namespace NTube
{
    public static class Utilities
    {
        /// <summary>
        /// Both times are parsed from text. The label counts the largest whole unit of the gap
        /// (minutes, hours, days, weeks, months of 30 days, years of 365 days), singular for one.
        /// </summary>
        public static string HowLongAgo(string now, string published)
        {
            TimeSpan age = DateTime.Parse(now) - DateTime.Parse(published);

            if (age.TotalHours < 1)
                return Label((int)age.TotalMinutes, Strings.minuteAgo, Strings.minutesAgo);
            if (age.TotalDays < 1)
                return Label((int)age.TotalHours, Strings.hourAgo, Strings.hoursAgo);
            if (age.TotalDays < 7)
                return Label((int)age.TotalDays, Strings.dayAgo, Strings.daysAgo);
            if (age.TotalDays < 30)
                return Label((int)age.TotalDays / 7, Strings.weekAgo, Strings.weeksAgo);
            if (age.TotalDays < 365)
                return Label((int)age.TotalDays / 30, Strings.monthAgo, Strings.monthsAgo);
            return Label((int)age.TotalDays / 365, Strings.yearAgo, Strings.yearsAgo);
        }

        private static string Label(int count, string singular, string plural)
        {
            return count + " " + (count == 1 ? singular : plural);
        }
    }
}
