/*
 * Wraps LUN calls to the storage controller: each method builds one request object, sends it
 * through the controller passed to the constructor, and returns a field of the typed result.
 */
using System.Collections.Generic;
using System.Linq;
using NetApp.Ontapi;
using NetApp.Ontapi.Filer.Lun73;

namespace ValriVik.ClusterResource.Zapi
{
    /// <summary>
    /// The ONTAPI API for stuff to do with LUNs.
    /// </summary>
    public class LunApi : ILunApi
    {
        IStorageController _controller;

        public LunApi(IStorageController controller)
        {
            _controller = controller;
        }

        public long Map(string lunPath, string iGroup)
        {
            var request = new LunMap()
            {
                Path = lunPath,
                InitiatorGroup = iGroup,
            };

            var result = _controller.Invoke<LunMapResult>(request);
            return result.LunIdAssigned.Value;
        }

        /// <summary>
        /// Virtual, so an override also changes the list that GetLunsByVolume filters.
        /// </summary>
        public virtual IList<LunInfo> GetLuns()
        {
            var request = new LunListInfo();
            var result = _controller.Invoke<LunListInfoResult>(request);
            return result.Luns;
        }

        public IList<LunInfo> GetLunsByVolume(string volume)
        {
            var allLuns = GetLuns();
            // Filtering is done locally over the full LUN list. Volume() takes the name after
            // "/vol/", so "/vol/data1/lun0" gives "data1". Any path not in that form throws, which
            // aborts the whole query.
            return allLuns.Where(l => l.Volume() == volume).ToList();
        }

        public IList<InitiatorGroupInfo> GetMappedIgroups(string path)
        {
            var request = new LunMapListInfo()
            {
                Path = path,
            };

            var result = _controller.Invoke<LunMapListInfoResult>(request);

            return result.InitiatorGroups;
        }

    }
}
