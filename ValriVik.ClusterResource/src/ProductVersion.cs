/*
 * Parses a dotted version string into major, minor and build numbers and keeps the raw text; any
 * part that can't be read becomes 0.
 */
using System.Text.RegularExpressions;

namespace ValriVik.ClusterResource
{
    public class ProductVersion
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public string VersionString { get; set; }

        public static ProductVersion FromString(string value)
        {            
            ProductVersion version = new ProductVersion {VersionString = value};

            string[] parts = value.Split('.');

            int majorVal = 0;
            int minorVal = 0;
            int buildVal = 0;

            if (parts.Length > 0)
            {
                // Major keeps only the trailing digits of the first part, and build keeps only the
                // leading digits of the third, so "v8.1.2P3" gives 8, 1 and 2. The value must not
                // be null, since Split is called on it directly.
                string maj = Regex.Replace(parts[0], @".*?(\d*)$", "$1");
                int.TryParse(maj, out majorVal);
            }
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out minorVal);
            }
            if (parts.Length > 2)
            {
                string bld = Regex.Replace(parts[2], @"(\d*).*", "$1");
                int.TryParse(bld, out buildVal);
            }

            version.Major = majorVal;
            version.Minor = minorVal;
            version.Build = buildVal;

            return version;
        }
    }
}
