/*
 * Sets up SnapMirror replication from a source volume to a destination volume on another storage
 * controller, then registers the result in a Windows failover cluster group. Callers fill in the
 * public properties (paths, controllers, schedule, igroups, cluster group) and then call
 * CreateMirror, which runs the whole sequence. It prepares a restricted destination volume,
 * initializes the relationship and polls until the transfer ends, then maps the LUNs on both sides
 * and sets the schedule. Next it asks every node to rescan, creates a SnapMirror cluster resource
 * and makes each matching disk resource depend on it. Each step reports through the
 * ProgressChanged event as a message with a percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.Zapi;
using ValriVik.HostUtilities;
using ValriVik.HostUtilities.ClusApi;
using ValriVik.HostUtilities.DiskDiscovery;
using NetApp.Ontapi.Filer.Lun73;
using NetApp.Ontapi.Filer.Snapmirror73;
using NetApp.Ontapi.Filer.Volume801;

namespace ValriVik.ClusterResource.SnapMirror
{
    using Resource = ValriVik.HostUtilities.ClusApi.Resource;

    public class SnapMirrorManagementModel
    {
        /// <summary>
        /// Source volume size read in CreateRestrictedVolume, used both to check a reused
        /// destination and to size a newly created one.
        /// </summary>
        private long _volumeSize;

        public StoragePath LocalPath { get; set; }

        public StoragePath RemotePath { get; set; }

        public IStorageController SourceController { get; set; }

        public IStorageController RemoteController { get; set; }

        public SnapMirrorSchedule Schedule { get; set; }

        public string ClusterGroup { get; set; }

        public IList<string> SourceIgroups { get; set; }

        public IList<string> DestinationIgroups { get; set; }

        private static StorageControllerFactory _factory = new StorageControllerFactory();
        /// <summary>
        /// Starts as a no-op so SendProgress can invoke it without a null check; subscribers are
        /// combined onto this delegate.
        /// </summary>
        private Action<ProgressArgs> _progressChanged = a => { };

        public event Action<ProgressArgs> ProgressChanged
        {
            add
            {
                // Lock-free subscribe: take a snapshot, build the combined delegate, and publish
                // it only if the field still holds the snapshot.
                Action<ProgressArgs> progressChanged = _progressChanged;
                Action<ProgressArgs> comparand;
                do
                {
                    comparand = progressChanged;
                    var action = (Action<ProgressArgs>)Delegate.Combine(comparand, value);
                    // CompareExchange returns what the field held; if that differs from comparand,
                    // another thread changed it in between, so the loop retries with the newer
                    // value and no handler is lost.
                    progressChanged = System.Threading.Interlocked.CompareExchange(ref _progressChanged, action, comparand);
                } while (progressChanged != comparand);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove on the snapshot.
                Action<ProgressArgs> progressChanged = _progressChanged;
                Action<ProgressArgs> comparand;
                do
                {
                    comparand = progressChanged;
                    var action = (Action<ProgressArgs>)Delegate.Remove(comparand, value);
                    progressChanged = System.Threading.Interlocked.CompareExchange(ref _progressChanged, action, comparand);
                } while (progressChanged != comparand);
            }
        }

        /// <summary>
        /// Repeat is set only by the three-argument SendProgress used during the transfer wait,
        /// where Percentage cycles and BytesTransferred carries the transfer size so far.
        /// </summary>
        public class ProgressArgs
        {
            public string Message;
            public bool Repeat;
            public long BytesTransferred;
            public int Percentage;
        }

        public OcsrConfig Config { get; set; }

        public string RemoteAggregate { get; set; }

        /// <summary>
        /// This provisions the snapmirrored LUNs.  First it tries to create the volume on the destination
        /// controller, then it initializes the SnapMirror relationship between the source and destination,
        /// waits for transfer to complete, and finally sets up the schedule.
        /// 
        /// The provisioning is resumeable.  If the destination relationship already exists and is snapmirrored,
        /// the initialize is skipped and the remaining steps are performed.
        /// </summary>
        public void CreateMirror(string parentAggr)
        {
            SendProgress("Starting replication setup", 0);            
            // Both controllers get a 60 second timeout, and the parent controller, when set, gets
            // the same value.
            RemoteController.Timeout = SourceController.Timeout = TimeSpan.FromSeconds(60);
            if (RemoteParentController != null)
                RemoteParentController.Timeout = RemoteController.Timeout;

            // A null status means no relationship exists for this destination, so the volume has
            // to be prepared; a non-null status drives the resume path below.
            var status = RemoteController.SnapMirror.GetStatusForDestination(RemotePath.FullPath);
            if (status == null)
            {
                CreateRestrictedVolume(parentAggr);
            }

            // Here again with the same paths.  If the destination status already exists, notice that and don't Initialize again
            if ((status == null) ||
                status.State.ToLower() == "uninitialized")
            {
                // Initialize runs for a new destination or for one still reported as
                // uninitialized; ToLower makes those state checks ignore case.
                SendProgress("Initializing snapmirror relationship from " + LocalPath + " to " + RemotePath, 5);
                RemoteController.SnapMirror.Initialize(LocalPath.FullPath, RemotePath.FullPath);
                WaitForSnapMirrorInitialize();
            }
            else
            {
                // A resumed setup must use the same source; a destination already fed by another
                // source stops the run.
                if (status.SourceLocation != LocalPath.FullPath)
                {
                    String message = String.Format("Destination volume {0} is already mirrored to another source ({1})", RemotePath.FullPath, status.SourceLocation);
                    throw new ApplicationException(message);
                }
                // Only a fully snapmirrored relationship is resumed; for example a status of
                // "pending" seen here throws instead of being waited on.
                if (status.State.ToLower() != "snapmirrored")
                {
                    String message = string.Format("SnapMirror relationship already exists between {0} and {1}, but state is {2}", LocalPath.FullPath, RemotePath.FullPath, status.State);
                    throw new ApplicationException(message);
                }
            }

            // Mapping also runs on resumed setups, because MapLuns ignores LUN/igroup pairs that
            // are already mapped.
            MapLuns(SourceController, LocalPath.Volume, SourceIgroups);
            MapLuns(RemoteController, RemotePath.Volume, DestinationIgroups);

            SendProgress("Setting SnapMirror Schedule", 95);            
            RemoteController.SnapMirror.SetSchedule(LocalPath.FullPath, RemotePath.FullPath, Schedule);
            // Each node is asked to rescan before SetupClusterGroup enumerates the NetApp disks
            // through DiskService.
            RescanDisks();
            SetupClusterGroup();
        }

        /// <summary>
        /// Needs the source volume to exist, or throws InvalidOperationException. A destination
        /// that already exists is reused only if its size equals the source size and it is
        /// restricted; otherwise an exception asks the user to deal with it. A missing destination
        /// is created with the source size and space reservation.
        /// </summary>
        internal virtual void CreateRestrictedVolume(string aggrName)
        {
            SendProgress("Getting source volume info", 1);
            var sourceVolumeInfo = SourceController.Volume.GetVolume(LocalPath.Volume);
            if (sourceVolumeInfo == null)
            {
                throw new InvalidOperationException("Volume " + LocalPath.Volume + " not found");
            }
            _volumeSize = SourceController.Volume.GetVolumeSize(LocalPath.Volume);

            // Look for destination already existing.  Make sure it's restricted and the size matches and tell the user to delete it otherwise.
            var destVolumeInfo = RemoteController.Volume.GetVolume(RemotePath.Volume);
            if (destVolumeInfo != null)
            {
                var destSize = RemoteController.Volume.GetVolumeSize(RemotePath.Volume);
                if (destSize != _volumeSize)
                {
                    var message = string.Format("Existing destination volume {0} of size {1} does not match source volume size {2}", RemotePath.Volume, destSize, _volumeSize);
                    throw new ApplicationException(message);
                }
                if (destVolumeInfo.State.ToLower() != "restricted")
                {
                    var message = string.Format("Destination volume {0} exists, but is not restricted", RemotePath.Volume);
                    throw new ApplicationException(message);
                }
                SendProgress("Using existing mirror volume " + RemotePath, 4);
            }
            else
            {
                SendProgress("Creating mirror volume " + RemotePath + " in aggregate " + aggrName, 2);
                // With a parent controller configured, the volume is created on the parent and
                // then handed to the remote controller through VFiler.AddStorage.
                if (RemoteParentController != null)
                {
                    RemoteParentController.Volume.CreateFlexVolume(RemotePath.Volume, aggrName, _volumeSize, sourceVolumeInfo.SpaceReserve);
                    RemoteParentController.VFiler.AddStorage(RemotePath.Controller, RemotePath.Volume);
                }
                else
                {
                    try
                    {
                        // Without a parent, the volume is created directly on the remote
                        // controller; EAPINOTFOUND becomes a message suggesting manual creation or
                        // setting the parent controller.
                        RemoteController.Volume.CreateFlexVolume(RemotePath.Volume, aggrName, _volumeSize, sourceVolumeInfo.SpaceReserve);
                    }
                    catch (NetApp.Ontapi.ErrnoException.EAPINOTFOUND)
                    {
                        throw new ApplicationException("Volume create operation not valid on " + RemotePath.Controller +
                                                       ".  If this is a VFiler, you may need to create the volume manually or specify the parent controller in the VFiler configuration.");                        
                    }
                }

                // The snapshot reserve is copied only when the source reports one; null leaves the
                // destination as created.
                if (sourceVolumeInfo.SnapshotPercentReserved != null)
                {
                    SendProgress("Setting snapshot reserve", 3);
                    RemoteController.Snapshot.SetSnapShotReserve(RemotePath.Volume, sourceVolumeInfo.SnapshotPercentReserved.Value);
                }

                // Restricting the new volume gives it the same state that the reuse branch demands
                // of an existing destination.
                SendProgress("Restricting volume", 4);
                RemoteController.Volume.Restrict(RemotePath.Volume);
            }
        }

        public IStorageController RemoteParentController { get; set; }

        /// <summary>
        /// Maps every LUN in the volume to every igroup in the list.
        /// EVDISK_ERROR_INITGROUP_HAS_VDISK is swallowed so that an existing mapping does not abort
        /// the run. An empty igroup list maps nothing, and all messages report 90 percent.
        /// </summary>
        internal virtual void MapLuns(IStorageController controller, string volume, IList<string> iGroups)
        {
            IList<LunInfo> luns = controller.Lun.GetLunsByVolume(volume);
            foreach (var lun in luns)
            {
                foreach (var igroup in iGroups)
                {
                    SendProgress("Mapping LUN " + lun.Path + " to igroup " + igroup, 90);
                    try
                    {
                        controller.Lun.Map(lun.Path, igroup);
                    }
                    catch (NetApp.Ontapi.ErrnoException.EVDISK_ERROR_INITGROUP_HAS_VDISK)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Polls the destination status every 2 seconds while it is "uninitialized" or "pending".
        /// Any final state other than "snapmirrored" throws, and the message includes
        /// CurrentTransferError when the controller gives one. These comparisons are
        /// case-sensitive.
        /// </summary>
        internal virtual void WaitForSnapMirrorInitialize()
        {
            // Wait for the initialization transfer on the destination volume, so that when we destroy the snapmirror the destination
            // will not be left in an inconsistent state.                        
            SnapmirrorStatusInfo snapmirrorStatus = RemoteController.SnapMirror.GetStatusForDestination(RemotePath.FullPath);

            // Wait until it's actually out of the 'uninitialized' phase and into 'snapmirrored'
            SendProgress("Transferring", 6);
            int i = 0;
            while (snapmirrorStatus.State == "uninitialized" || snapmirrorStatus.State == "pending")
            {
                // The percentage is a poll counter, not real progress; the byte count is the
                // transfer progress, or 0 when the controller reports none.
                SendProgress("Transferring: " + snapmirrorStatus.TransferProgress.GetValueOrDefault().FormatDataSize(), i,
                             snapmirrorStatus.TransferProgress.GetValueOrDefault());
                Environment.Instance.ThreadSleep(2000);
                snapmirrorStatus = RemoteController.SnapMirror.GetStatusForDestination(RemotePath.FullPath);
                // The counter wraps, so after 100 polls (about 200 seconds) the reported
                // percentage starts again at 0.
                i = (i + 1) % 100;
            }
            if (snapmirrorStatus.State != "snapmirrored")
            {
                if (!string.IsNullOrEmpty(snapmirrorStatus.CurrentTransferError))
                    throw new ApplicationException("SnapMirror initialize did not complete successfully: " + snapmirrorStatus.CurrentTransferError);
                else
                    throw new ApplicationException("SnapMirror initialize did not complete successfully");
            }
        }

        private void SendProgress(string status, int progress)
        {
            // Fixed-step progress message; Repeat stays false and BytesTransferred stays 0.
            _progressChanged(new ProgressArgs { Message = status, Percentage = progress });
        }

        private void SendProgress(string status, int progress, long bytesTransferred)
        {
            // Progress message used inside the transfer loop; Repeat marks it as an update of the
            // same ongoing step.
            _progressChanged(new ProgressArgs { Message = status, Percentage = progress, BytesTransferred = bytesTransferred, Repeat = true });
        }

        internal virtual void SetupClusterGroup()
        {
            // Resource and node lists are captured before anything is created, and resNames is
            // later shared with CreateNewDiskResource.
            var cluster = Cluster.Open();
            var group = cluster.GetGroup(ClusterGroup);
            var resNames = cluster.GetResourceNames().ToList();
            var nodes = cluster.GetNodeNames().Select(name=>cluster.GetNode(name)).ToList();
            var smRes = CreateMirrorResource(cluster, group);
            // The mirror resource is brought online and polled until it is online or failed before
            // any disk resources are touched.
            smRes.Online();     // Bring up the new resource before messing with disk resources
            var smResState = WaitForResourceOnline(smRes);
                        
            SendProgress("Configuring cluster disks", 96);
            var diskService = new DiskService();
            var disks = diskService.GetNetAppDiskInfo();
            // Picks the NetApp disks whose controller and volume match either end of this mirror.
            var myDisks = disks.Where(d => IsDiskOnThisMirror(d)).ToList();

            foreach (var disk in myDisks)
            {
                // A null result means the disk could not be reused or created, so it gets no
                // dependency.
                var diskRes = GetDiskResource(cluster, group, resNames, nodes, disk);
                if (diskRes != null)
                {                    
                    // Clusdisk service doesn't seem to take the disk offline between the creation of the resource (which puts it online) and making the resource belong
                    // to the snapmirror.  Using an ugly sleep to delay till after the clusdisk service has done whatever it wants to do.
                    if (smResState == CLUSTER_RESOURCE_STATE.ClusterResourceFailed)
                    {
                        // A disk is taken offline first only when the mirror resource ended in the
                        // failed state, after a 100 ms pause.
                        Thread.Sleep(100);
                        diskRes.Offline();
                    }

                    // Making the disk depend on the mirror resource ties the disk's online state
                    // to that resource in the cluster.
                    diskRes.AddResourceThisDependsOn(smRes);
                }
            }

            group.Online();
        }
                
        /// <summary>
        /// A disk that already has a cluster resource is reused: missing owner nodes are added and,
        /// if it sits in another group, it is moved here. A move happens only when it has no
        /// dependencies in either direction; otherwise the method warns and returns null. Disks
        /// without a resource get a new one.
        /// </summary>
        private ValriVik.HostUtilities.ClusApi.Resource GetDiskResource(Cluster cluster, Group group, List<string> resNames, List<ClusterNode> nodes, DiskResource disk)
        {
            Resource diskRes;
            var clusterDisk = disk as ClusterDiskResource;
            if (clusterDisk != null && !string.IsNullOrEmpty(clusterDisk.ClusterResource))
            {
                // Existing cluster disk resource already on this system
                diskRes = cluster.GetResource(clusterDisk.ClusterResource);
                AddOwnerNodes(nodes, diskRes);
                
                // Might need to move to our group if for some reason it's already configured
                if (clusterDisk.ClusterGroup != ClusterGroup)
                {
                    if (IsResourceMoveable(diskRes))
                    {
                        SendProgress("Moving disk " + diskRes.Name + " to group " + ClusterGroup, 96);                        
                        // Move operation often deadlocks if the disk resource is online.  Shenanigans ensue.
                        diskRes.Offline();
                        // The disk goes offline and waits 300 ms before the move, following the
                        // note above about moves of online disks.
                        Thread.Sleep(TimeSpan.FromMilliseconds(300));
                        diskRes.MoveResourceToGroup(group);
                    }
                    else
                    {
                        SendProgress("WARNNING: Existing resource " + diskRes.Name + " cannot be moved to group " + ClusterGroup + " because of existing resource dependencies", 96);
                        diskRes = null;
                    }
                }                
            }
            else
            {
                // Create a new cluster disk resource
                diskRes = CreateNewDiskResource(group, resNames, disk);
            }
            return diskRes;
        }

        internal virtual void RescanDisks()
        {
            // Sends the rescan control code for the "SnapMirror Resource" type once to each
            // cluster node.
            var cluster = Cluster.Open();
            foreach (var node in cluster.GetNodeNames())
            {
                cluster.InvokeResourceTypeControlCode("SnapMirror Resource", node, SnapMirrorResourceType.CLUSCTL_RESOURCE_TYPE_SNAPMIRROR_VDS_RESCAN, null, null);
            }           
        }

        private bool IsDiskOnThisMirror(DiskResource disk)
        {
            // A disk counts when it sits on either the local or the remote path, so whichever side
            // this host currently sees is matched.
            return (disk.ControllerName == LocalPath.Controller && disk.ControllerVolumeName == LocalPath.Volume) ||
                   (disk.ControllerName == RemotePath.Controller && disk.ControllerVolumeName == RemotePath.Volume);
        }

        private static bool IsResourceMoveable(Resource res)
        {
            // A resource can move only when nothing depends on it and it depends on nothing.
            return res.GetResourcesThatDependOnThis().Count() == 0 &&
                   res.GetResourcesThisDependsOn().Count() == 0;
        }

        private Resource CreateNewDiskResource(Group group, List<string> resNames, DiskResource disk)
        {
            // Picks the first free "SnapMirror Disk N": if 1 and 2 already exist, the counter
            // reaches 3. Adding the name to resNames keeps later disks in the same loop from
            // reusing it.
            int counter = 1;
            string name = "SnapMirror Disk 1";
            while (resNames.Contains(name))
            {
                counter++;
                name = "SnapMirror Disk " + counter;
            }

            SendProgress("Creating new disk resource " + name + " for lun " + disk.ControllerLunPath, 96);
            var diskRes = group.CreateResource(name, "Physical Disk");
            resNames.Add(name);
            //  MBR signature is only 4 bytes, but clusapi lets you pretend it's a 64-bit int.  If that's what you do you'll turn it into a GUID on your own time and
            // it won't match what the disk was at cluster install
            if (disk.HostMbrSignature.HasValue && disk.HostMbrSignature.Value != 0)
            {
                diskRes.SetPrivateProperty("DiskSignature", disk.HostMbrSignature.Value);
            }
            else if (disk.HostGptGuid.HasValue && disk.HostGptGuid.Value != Guid.Empty)
            {
                diskRes.SetPrivateProperty("DiskIdGuid", disk.HostGptGuid.Value.ToString("B"));
            }
            else
            {
                SendProgress("Unable to create resource for lun " + disk.ControllerLunPath + " because it is uninitialized", 96);
                diskRes.Delete();
                diskRes = null;
            }
            // Only a resource that received a disk identity is brought online.
            if (diskRes != null)
                diskRes.Online();
            return diskRes;
        }

        private object GetDiskSignature(Resource diskRes)
        {
            // Returns the signature as a uint when it is non-zero, otherwise the DiskIdGuid
            // property object itself when its value is non-empty, otherwise null.
            var resPrivates = diskRes.GetPrivateProperties();
            var sigProp = resPrivates.FirstOrDefault(p => p.Name == "DiskSignature");
            if (sigProp != null && (uint)sigProp.Value != 0)
            {
                return (uint)sigProp.Value;
            }
            var guidProp = resPrivates.FirstOrDefault(p => p.Name == "DiskIdGuid");
            if (guidProp != null && (string)guidProp.Value != string.Empty)
            {
                return guidProp;
            }
            return null;
        }

        /// <summary>
        /// Checks the status every 100 ms and keeps going as long as the resource is neither online
        /// nor failed. It returns whichever of those two states ended the wait.
        /// </summary>
        private static CLUSTER_RESOURCE_STATE WaitForResourceOnline(Resource smRes)
        {
            CLUSTER_RESOURCE_STATE state;
            do
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(100));
                state = smRes.GetStatus().State;
            } while (state != CLUSTER_RESOURCE_STATE.ClusterResourceOnline && state != CLUSTER_RESOURCE_STATE.ClusterResourceFailed);
            return state;
        }
        
        private static void AddOwnerNodes(IEnumerable<ClusterNode> nodes, Resource diskRes)
        {
            // Owner nodes are compared by name, so only nodes not already listed are added.
            var currentNodes = diskRes.GetOwnerNodes().ToList();
            var newNodes = nodes.Where(n => !currentNodes.Contains(n.Name));
            foreach (var node in newNodes)
            {
                diskRes.AddOwnerNode(node);
            }
        }

        private Resource CreateMirrorResource(Cluster cluster, Group group)
        {
            // The new resource stores both full storage paths and the schedule text as private
            // properties.
            string name = GetNewSnapMirrorResourceName(cluster);
            SendProgress("Creating cluster resource " + name, 96);
            var res = group.CreateResource(name, "SnapMirror Resource");
            res.SetPrivateProperty("StoragePath1", LocalPath.FullPath);
            res.SetPrivateProperty("StoragePath2", RemotePath.FullPath);
            res.SetPrivateProperty("Schedule", Schedule.ToString());
            return res;
        }

        private static string GetNewSnapMirrorResourceName(Cluster cluster)
        {
            // Same naming scheme as disk resources: the first unused "SnapMirror Resource N",
            // starting at 1.
            var existing = cluster.GetResourceNames();
            var defaultName = "SnapMirror Resource 1";
            int counter = 1;
            while (existing.Contains(defaultName))
            {
                counter++;
                defaultName = "SnapMirror Resource " + counter;
            }
            return defaultName;
        }

    }
}
