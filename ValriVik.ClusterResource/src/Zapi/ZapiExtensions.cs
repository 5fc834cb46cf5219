using System.Management;
using System.Text.RegularExpressions;
using System;
using System.Globalization;
using NetApp.Ontapi.Filer.Lun73;

namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// Convenience methods and extenders for ZAPI stuff.
    /// Some of these may also be broadly useful, others may not.
    /// </summary>
    public static class ZapiExtensions
    {
        /// <summary>
        /// The volume is the first segment after /vol/; e.g. "/vol/v1/q/lun0" gives volname "v1",
        /// filepath "q/lun0".
        /// </summary>
        public static Regex LunPathRegex = new Regex("^/vol/(?<volname>[^/]+)/(?<filepath>.*)");
        /// <summary>
        /// Accepts an optional single-letter unit and optional B, case-insensitive, e.g. "15.5g",
        /// "15GB", "15".
        /// </summary>
        private static Regex sizeRegexDecimal = new Regex(@"^(?<number>[\.\d]+)(?<unit>[kmgtpKMGTP]?)[bB]?$");

        public const long KB = 1024;
        public const long MB = KB * 1024;
        public const long GB = MB * 1024;
        public const long TB = GB * 1024;
        public const long PB = TB * 1024;
        public const long EB = PB * 1024;

        /// <summary>
        /// Parse the volume out of a lun's path string
        /// </summary>
        /// <param name="lun"></param>
        /// <returns></returns>
        public static string Volume(this LunInfo lun)
        {
            Match match = LunPathRegex.Match(lun.Path);
            if (!match.Success)
                throw new InvalidOperationException("Lun does not appear to have a valid volume");
            return match.Groups["volname"].Value;
        }

        /// <summary>
        /// Parse a decimal size string into a long.
        /// e.g. 15GB, 15.0GB, 15.0 (default unit to specify is gigabytes)
        /// </summary>
        /// <param name="sizeString"></param>
        /// <param name="defaultUnit"></param>
        /// <returns></returns>
        public static long ParseDataSize(this string sizeString, string defaultUnit)
        {
            Match match = ZapiExtensions.sizeRegexDecimal.Match(sizeString);
            if (!match.Success)
                throw new ArgumentException("Invalid size: " + sizeString);

            // Invariant culture so '.' is the decimal point whatever the machine's locale; text
            // like "1.2.3" matches the pattern but fails here with FormatException.
            double size = Convert.ToDouble(match.Groups["number"].ToString(), CultureInfo.InvariantCulture);
            string unit = match.Groups["unit"].ToString().ToUpperInvariant();
            // The unit default applies only when the string has none; an explicit unit wins.
            if (string.IsNullOrEmpty(unit)) unit = defaultUnit.ToUpperInvariant();
            return size.GetSizeInBytes(unit);
        }

        /// <summary>
        /// Format a long as a properly labeled size representation (i.e. 10.5GB)
        /// </summary>
        /// <param name="sizeInBytes"></param>
        /// <returns></returns>
        public static string FormatDataSize(this long sizeInBytes)
        {
            return FormatDataSize((double)sizeInBytes);
        }

        /// <summary>
        /// Format a double as a properly labeled size representation (i.e. 10.5GB)
        /// </summary>
        /// <param name="sizeInBytes"></param>
        /// <returns></returns>
        public static string FormatDataSize(this double sizeInBytes)
        {
            // Thresholds are twice the unit, so values below 2 of a unit use the smaller unit,
            // e.g. 1.5 GB prints as "1536.0MB".
            if (sizeInBytes >= 2 * TB)
                return (sizeInBytes / TB).ToString("0.0TB");

            if (sizeInBytes >= 2 * GB)
                return (sizeInBytes / GB).ToString("0.0GB");

            if (sizeInBytes >= 2 * MB)
                return (sizeInBytes / MB).ToString("0.0MB");

            // Everything under 2 MB prints in kilobytes, including values under 1 KB, e.g. 512
            // bytes gives "0.5KB".
            return (sizeInBytes / KB).ToString("0.0KB");
        }

        /// <summary>
        /// Convert a size representation to bytes.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        public static long GetSizeInBytes(this double size, string unit)
        {
            // Only the first character counts; any other letter, including 'B', leaves the number
            // as bytes. An empty unit throws IndexOutOfRangeException.
            switch (unit[0])
            {
                case 'K':
                    size *= KB;
                    break;
                case 'M':
                    size *= MB;
                    break;
                case 'G':
                    size *= GB;
                    break;
                case 'T':
                    size *= TB;
                    break;
                case 'P':
                    size *= PB;
                    break;
            }
            // Rounds to the nearest whole byte; results beyond the range of long throw
            // OverflowException.
            return Convert.ToInt64(size);
        }
    }

}
