/*
 * Holds fixed English text constants for the user interface: relative-age labels, loading and
 * empty-list messages, and view-count words.
 */
namespace DummyStrings
{
    class Strings
    {
        #region Translatable strings

        public const string by = "by";

        #region Time stamps

        /// <summary>
        /// Each time unit comes as a singular and a plural label, both ending in "ago".
        /// </summary>
        public const string dayAgo = "day ago";
        public const string daysAgo = "days ago";
        public const string hourAgo = "hour ago";
        public const string hoursAgo = "hours ago";
        public const string minuteAgo = "minute ago";
        public const string minutesAgo = "minutes ago";
        public const string monthAgo = "month ago";
        public const string monthsAgo = "months ago";
        public const string yearAgo = "year ago";
        public const string yearsAgo = "years ago";
        public const string weekAgo = "week ago";
        public const string weeksAgo = "weeks ago";

        #endregion

        public const string loading = "Loading...";
        public const string flaggedAsSpam = "This has been flagged as spam";
        public const string noItemsFound = "No videos were found";

        public const string more = "more";
        /// <summary>
        /// "view" and "views" give the singular and plural wording for a view count.
        /// </summary>
        public const string view = "view";
        public const string views = "views";

        /// <summary>
        /// by5 and by6 hold the same text as by.
        /// </summary>
        public const string by5 = "by";
        public const string by6 = "by";

        #endregion
    }
}
