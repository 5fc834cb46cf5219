/*
 * Wraps volume requests to the storage controller: lookup, listing, flexible-volume creation,
 * restriction and size queries. Each method makes one Invoke on the injected controller. GetVolume
 * turns a missing volume into null, while the other methods catch nothing, so exceptions from
 * Invoke reach the caller.
 */
using NetApp.Ontapi;
using NetApp.Ontapi.Filer.Volume801;
using System.Linq;
using System.Collections.Generic;

namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// The ONTAPI API for volume stuff.
    /// </summary>
    public class VolumeApi : IVolumeApi
    {
        IStorageController _controller;

        public VolumeApi(IStorageController controller)
        {
            _controller = controller;
        }

        public VolumeInfo GetVolume(string volName)
        {
            try
            {
                // Setting Volume narrows the list to that name. Both a null list and the
                // volume-does-not-exist error map to null.
                VolumeListInfoResult result = _controller.Invoke<VolumeListInfoResult>(new VolumeListInfo() { Volume = volName });

                if (result.Volumes == null)
                    return null;

                return result.Volumes.FirstOrDefault();
            }
            catch (NetApp.Ontapi.ErrnoException.EVOLUMEDOESNOTEXIST)
            {
                return null;
            }
        }

        public void CreateFlexVolume(string name, string aggrName, long size, string spaceReserve)
        {
            // The size is sent as the plain decimal text of the long, so 1073741824 becomes
            // "1073741824".
            var request = new VolumeCreate()
            {
                Volume = name,
                ContainingAggrName = aggrName,
                Size = size.ToString(),
                SpaceReserve = spaceReserve,  //none, file, volume
            };

            _controller.Invoke< VolumeCreateResult>(request);
        }

        public void Restrict(string volName)
        {
            var request = new VolumeRestrict()
            {
                Name = volName,
            };

            _controller.Invoke<VolumeRestrictResult>(request);
        }

        public long GetVolumeSize(string volName)
        {
            var request = new VolumeSize()
            {
                Volume = volName,
            };

            var result = _controller.Invoke<VolumeSizeResult>(request);
            // The size string is parsed with "k" as the default unit, so a bare "100" gives 100 ×
            // 1024 = 102400 bytes, while "2g" gives 2147483648. Text the size pattern rejects
            // throws ArgumentException.
            return result.VolumeSize.ParseDataSize("k");
        }

        public IList<VolumeInfo> GetVolumes()
        {
            var request = new VolumeListInfo();
            var result = _controller.Invoke<VolumeListInfoResult>(request);
            // Unlike GetVolume, a null Volumes list is returned to the caller unchanged.
            return result.Volumes;
        }
    }
}
