using System;

namespace ValriVik.ClusterResource.Config
{
    /// <summary>
    /// A volume on a storage controller, written "controller:volume".
    /// </summary>
    public class StoragePath
    {
        public StoragePath()
        {
        }

        /// <summary>
        /// Parses "controller:volume"; any other form throws an ApplicationException whose message
        /// the validators show to the user.
        /// </summary>
        public StoragePath(string path)
        {
            string[] parts = (path ?? string.Empty).Split(':');
            if (parts.Length != 2 || parts[0].Trim().Length == 0 || parts[1].Trim().Length == 0)
            {
                throw new ApplicationException(String.Format("'{0}' is not a storage path of the form controller:volume", path));
            }
            Controller = parts[0].Trim();
            Volume = parts[1].Trim();
        }

        public string Controller { get; set; }

        public string Volume { get; set; }

        public string FullPath
        {
            get { return Controller + ":" + Volume; }
        }

        public string VolumePath
        {
            get { return "/vol/" + Volume; }
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
