// Stand-in for the host's disk inquiry: lists the host disks (storage-controller LUNs) that the
// Disk elements of the cluster state file describe. A disk whose MBR signature or GPT id is the
// DiskSignature or DiskIdGuid of a "Physical Disk" resource comes back as a ClusterDiskResource.
// A rescan finds no new disks here (the stand-in cluster cannot see the controllers): the file describes
// this host's disks, the seed those of the LUNs mapped to this host's site-A igroup. A mirror's
// destination LUN is a copy with its source's signature, so the disk resource made from the source
// disk also serves the destination site's nodes; their disks need not be described.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.HostUtilities.DiskDiscovery
{
    public class DiskResource
    {
        public string ControllerName { get; internal set; }
        public string ControllerVolumeName { get; internal set; }
        public string ControllerLunPath { get; internal set; }
        public string ControllerLunOsType { get; internal set; }
        public uint? HostMbrSignature { get; internal set; }
        public Guid? HostGptGuid { get; internal set; }
        public bool HostVolumeIsCsv { get; internal set; }
        /// <summary>Target name (string) of the iSCSI session, or null.</summary>
        public object IScsiTarget { get; internal set; }
        /// <summary>Target port name (string) of the FC path, or null.</summary>
        public object FcpTarget { get; internal set; }
    }

    public class ClusterDiskResource : DiskResource
    {
        /// <summary>Name of the cluster disk resource.</summary>
        public string ClusterResource { get; internal set; }
        /// <summary>Name of that resource's group.</summary>
        public string ClusterGroup { get; internal set; }
    }

    public class DiskService
    {
        public IEnumerable<DiskResource> GetNetAppDiskInfo()
        {
            if (!ClusterState.Exists)
                return new List<DiskResource>();
            return ClusterState.Use(root => root.Elements("Disk").Select(d => ToDisk(root, d)).ToList());
        }

        private static DiskResource ToDisk(XElement root, XElement d)
        {
            uint? mbr = (uint?)d.Attribute("MbrSignature");
            Guid? gpt = d.Attribute("GptGuid") == null ? (Guid?)null : Guid.Parse((string)d.Attribute("GptGuid"));
            XElement res = root.Elements("Resource").FirstOrDefault(r => (string)r.Attribute("Type") == "Physical Disk" &&
                r.Elements("Property").Any(p => mbr.HasValue && ClusterState.NameOf(p) == "DiskSignature" && p.Value == mbr.Value.ToString() ||
                    gpt.HasValue && ClusterState.NameOf(p) == "DiskIdGuid" && Guid.TryParse(p.Value, out Guid g) && g == gpt.Value));
            DiskResource disk = res == null ? new DiskResource()
                : new ClusterDiskResource { ClusterResource = ClusterState.NameOf(res), ClusterGroup = (string)res.Attribute("Group") };
            disk.ControllerName = (string)d.Attribute("Controller");
            disk.ControllerVolumeName = (string)d.Attribute("Volume");
            disk.ControllerLunPath = (string)d.Attribute("LunPath");
            disk.ControllerLunOsType = (string)d.Attribute("OsType");
            disk.HostMbrSignature = mbr;
            disk.HostGptGuid = gpt;
            disk.HostVolumeIsCsv = (bool?)d.Attribute("Csv") ?? false;
            disk.IScsiTarget = (string)d.Attribute("IScsiTarget");
            disk.FcpTarget = (string)d.Attribute("FcpTarget");
            return disk;
        }
    }
}
