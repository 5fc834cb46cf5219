/*
 * Describes the SnapMirror resource type to the host: property keys and their defaults, UI, a
 * model factory for new resources, and one type-level control that starts a Virtual Disk Service
 * rescan. Create gives each SnapMirrorResource its own Clone() of every default property and the
 * same factory.
 */
using NetApp.Ontapi;
using System;
using System.Collections.Generic;
using ValriVik.ClusterResource.Config;
using ValriVik.HostUtilities.Vds;

namespace ValriVik.ClusterResource.SnapMirror
{
    public class SnapMirrorResourceType : IResourceType
    {
        public const string TypeName = "SnapMirror Resource";
        public const string Path1Key = "StoragePath1";
        public const string Path2Key = "StoragePath2";        
        public const string ScheduleKey = "Schedule";
        public const string RpoKey = "RPOMinutes";
        public const string SetPreferredOwnersKey = "SetPreferredOwners";
        const ushort VDS_RESCAN_OPERATION = 1;

        /// <summary>
        /// One factory instance is handed to every resource this type creates.
        /// </summary>
        private SnapMirrorModelFactory _targetFactory;
        
        public SnapMirrorResourceType()
        {
            this.Properties = new List<ResourceProperty>();

            // Both paths, the schedule and the RPO start empty, and SnapMirrorResource reads an
            // unparseable RPO as Int32.MaxValue; SetPreferredOwners defaults to true.
            this.Properties.Add(new ResourceProperty(SnapMirrorResourceType.Path1Key, ""));
            this.Properties.Add(new ResourceProperty(SnapMirrorResourceType.Path2Key, ""));
            this.Properties.Add(new ResourceProperty(SnapMirrorResourceType.ScheduleKey, ""));
            this.Properties.Add(new ResourceProperty(SnapMirrorResourceType.RpoKey, ""));
            this.Properties.Add(new ResourceProperty { Name = SetPreferredOwnersKey, Value = "true" });

            //resource target factory
            _targetFactory = new SnapMirrorModelFactory(new ClusterRegistryConfigLoader(), new StorageControllerFactory(), new SnapMirrorScheduleInterpreter());
        }        
        
        #region IResourceType Members

        public string Name
        {
            get { return SnapMirrorResourceType.TypeName; }
        }

        public IList<ResourceProperty> Properties { get; set; }


        public IResource Create(string name, IResourceHostService host)
        {
            SnapMirrorResource res = new SnapMirrorResource(name, host, _targetFactory);

            foreach (ResourceProperty property in Properties)
                res.Properties[property.Name] = property.Clone();

            return res;
        }

        public ResourceUI GetUI()
        {
            return new SnapMirrorResourceUI();
        }

        public string GetUITitle()
        {
            return "SnapMirror";
        }

        #endregion

        public const uint CLUSCTL_RESOURCE_TYPE_SNAPMIRROR_VDS_RESCAN = 0x02200004;
        /// <summary>
        /// Only CLUSCTL_RESOURCE_TYPE_SNAPMIRROR_VDS_RESCAN does work, returning 0 once StartRescan
        /// returns. Unknown codes return 1, and so does any exception, including one from getting
        /// the VDS service. No output is written, so bytesReturned is always 0.
        /// </summary>
        public uint ResourceTypeControl(uint ControlCode, IntPtr inBuffer, uint inBufferSize, IntPtr outBuffer, uint outBufferSize, out uint bytesReturned)
        {
            bytesReturned = 0;
            try
            {
                switch (ControlCode)
                {
                    case CLUSCTL_RESOURCE_TYPE_SNAPMIRROR_VDS_RESCAN:
                        VdsService svc = VdsService.GetVdsService();
                        svc.StartRescan();
                        return 0;

                    default:
                        return 1;
                }
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}
