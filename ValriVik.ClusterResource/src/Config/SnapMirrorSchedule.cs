/*
 * Parses SnapMirror schedule text into a SnapMirrorSchedule and formats it back. Text starting
 * with "sync" or "semi" selects those modes and sets no other fields. Any other text must hold
 * four whitespace-separated fields (minutes, hours, days of week, days of month), optionally
 * followed by a kbs= or kbps= rate. The rate is stored multiplied by 1024 and divided back when
 * formatted, so a whole rate round-trips.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace ValriVik.ClusterResource.Config
{
    public class SnapMirrorScheduleInterpreter
    {
        /// <summary>
        /// Unanchored, so text before or after the four fields is tolerated. The rate group needs
        /// whitespace after the fourth field and accepts either spelling.
        /// </summary>
        private Regex AsyncRegex = new Regex(@"(?<m>\S+)\s+(?<h>\S+)\s+(?<dow>\S+)\s+(?<dom>\S+)(\s+.*(kbs|kbps)=(?<kbs>\d+).*)?");

        public virtual SnapMirrorSchedule FromString(string schedString)
        {
            SnapMirrorSchedule schedule = new SnapMirrorSchedule();

            // Lower-cased and trimmed, so parsed fields are stored in lower case; a null input
            // fails here.
            string lschedString = schedString.ToLower().Trim();

            // Checked before "semi", and any text beginning with "sync" counts, for example
            // "synchronous".
            if (lschedString.StartsWith("sync"))
            {
                schedule.ScheduleType = SnapMirrorScheduleType.Sync;
                return schedule;
            }
            else if (lschedString.StartsWith("semi"))
            {
                schedule.ScheduleType = SnapMirrorScheduleType.SemiSync;
                return schedule;
            }

            // not sync or semi-sync, must be async
            schedule.ScheduleType = SnapMirrorScheduleType.Async;

            Match matcher = AsyncRegex.Match(lschedString);

            if (!matcher.Success)
            {
                // Raised when fewer than four fields are found, for example "0 1 2"; the message
                // quotes the text as it was given.
                throw new ApplicationException(string.Format("The following is not recognized as a valid SnapMirror schedule: \"{0}\"", schedString));
            }

            schedule.Minutes = matcher.Groups["m"].Value;
            schedule.Hours = matcher.Groups["h"].Value;
            schedule.DaysOfWeek = matcher.Groups["dow"].Value;
            schedule.DaysOfMonth = matcher.Groups["dom"].Value;
            string kbsString = matcher.Groups["kbs"].Value;
            if (!string.IsNullOrEmpty(kbsString))
            {
                // Example: "0 * * * kbps=100" gives minutes "0", hours, days of week and days of
                // month "*", and a rate of 100 × 1024 = 102400.
                schedule.MaxTransferRate = Convert.ToInt64(kbsString) * 1024;
            }

            return schedule;
        }
    }

    public class SnapMirrorSchedule
    {
        public SnapMirrorScheduleType ScheduleType { get; set; }
        public string Minutes { get; set; }
        public string Hours { get; set; }
        public string DaysOfWeek { get; set; }
        public string DaysOfMonth { get; set; }
        public long? MaxTransferRate { get; set; }

        public override string ToString()
        {
            return ScheduleWithKbsString();
        }

        public string ScheduleWithKbsString()
        {
            string scheduleString = ScheduleString();
            // Added for any schedule type, but null or non-positive rates are left out. For
            // example, 102400 becomes " kbs=100"; integer division drops any remainder.
            if( ( MaxTransferRate != null ) && ( MaxTransferRate > 0 ) ) {
                scheduleString += " kbs=" + (MaxTransferRate / 1024);
            }

            return scheduleString;
        }

        public string ScheduleString()
        {
            if (ScheduleType == SnapMirrorScheduleType.Sync)
            {
                return "sync";
            }
            else if (ScheduleType == SnapMirrorScheduleType.SemiSync)
            {
                return "semi-sync";
            }

            // default to Async
            StringBuilder builder = new StringBuilder();
            // Unset fields print as "-", so an async schedule built without them gives "- - - -".
            builder.Append(Minutes ?? "-");
            builder.Append(" ");
            builder.Append(Hours ?? "-");
            builder.Append(" ");
            builder.Append(DaysOfWeek ?? "-");
            builder.Append(" ");
            builder.Append(DaysOfMonth ?? "-");
            return builder.ToString();
        }
    }
}
