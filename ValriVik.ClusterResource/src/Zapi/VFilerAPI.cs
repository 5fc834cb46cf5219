using System.Linq;
using NetApp.Ontapi;
using NetApp.Ontapi.Filer.Vfiler73;

namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// The ONTAPI API for vFiler operations.
    /// </summary>
    public class VFilerApi : IVFilerApi
    {
        IStorageController _controller;

        public VFilerApi(IStorageController controller)
        {
            _controller = controller;
        }

        public VfilerInfo GetVFiler(string name)
        {
            var request = new VfilerListInfo()
            {
                Vfiler = name,
            };

            VfilerListInfoResult result;

            // A missing vFiler is reported as null instead of an exception; other errors still
            // propagate.
            try
            {
                result = _controller.Invoke<VfilerListInfoResult>(request);
            }
            catch (NetApp.Ontapi.ErrnoException.EVFILERNOTFOUND)
            {
                return null;
            }

            // Returns null when the reply lists no vFilers.
            return result.Vfilers.FirstOrDefault();
        }

        public void AddStorage(string vfilerName, string volume)
        {
            // The ID appears to be expected to be the full path: "/vol/VolumeName"
            // It is not documented clearly (or at all?)
            var request = new VfilerAddStorage()
            {
                StoragePath = volume.StartsWith("/vol/") ? volume : "/vol/" + volume,
                Vfiler = vfilerName,
            };

            _controller.Invoke<VfilerAddStorageResult>(request);
        }
    }
}
