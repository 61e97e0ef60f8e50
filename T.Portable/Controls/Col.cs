/*
 * Holds shared string names for start time, duration, state, reason and five numbered additional
 * data entries, with no other behavior.
 */
namespace T.Portable.Controls
{
    class Col
    {
        public Col()
        {
        }

        public static string StartTime = "StartTime";
        public static string Duration = "Duration";
        public static string State = "State";
        public static string Reason = "Reason";
        /// <summary>
        /// Unlike the fields above, the Extra fields' values differ from their field names and
        /// contain spaces, so code must use the value rather than the field name.
        /// </summary>
        public static string Extra1 = "Additional Data 1";
        public static string Extra2 = "Additional Data 2";
        public static string Extra3 = "Additional Data 3";
        public static string Extra4 = "Additional Data 4";
        public static string Extra5 = "Additional Data 5";
    }
}
