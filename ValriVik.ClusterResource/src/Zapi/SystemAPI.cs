/*
 * Reads system details and the software version from the storage controller, turning the raw
 * version string into a ProductVersion.
 */
using NetApp.Ontapi;
using NetApp.Ontapi.Filer.System801;


namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// The ONTAPI API for system stuff.
    /// </summary>
    public class SystemApi : ISystemApi
    {
        IStorageController _controller;

        public SystemApi(IStorageController controller)
        {
            _controller = controller;
        }

        public SystemInfo GetSystemInfo()
        {
            var request = new SystemGetInfo();
            var result = _controller.Invoke<SystemGetInfoResult>(request);
            return result.SystemInfo;
        }

        public ProductVersion GetVersion()
        {
            var request = new SystemGetVersion();
            var result = _controller.Invoke<SystemGetVersionResult>(request);
            // The version text is parsed here, so callers receive a ProductVersion rather than the
            // raw string from the result.
            return ProductVersion.FromString(result.Version);
        }
    }
}
