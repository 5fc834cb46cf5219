/*
 * Builds a usage summary of the Windows cluster and its NetApp LUNs and sends it as an EMS notice
 * to the configured storage controllers, at most once every seven days. GenerateReport loads the
 * config from the cluster registry and calls GetDetails. It serializes the result with
 * UsageDetail.ToString and tries each controller in turn. The timestamp and report text are saved
 * unless every attempted send failed.
 */
using System;
using System.Linq;
using ValriVik.HostUtilities.ClusApi;
using ValriVik.HostUtilities.DiskDiscovery;
using ValriVik.ClusterResource.Zapi;
using NetApp.Ontapi.Filer.Ems;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource {
    public class UsageReporter {

	private StorageControllerFactory _controllerFactory = new StorageControllerFactory();

	public void GenerateReport() {
	    OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();
	    
	    // Example: a report stamped six days ago is still newer than now minus seven days, so
	    // nothing is gathered or sent.
	    if (config.UsageReportTimestamp > System.DateTime.Now.AddDays(-7)) {
		System.Diagnostics.Trace.WriteLine("Last Usage Report: " + config.UsageReportTimestamp + ", exiting");
		return;
	    }

	    System.Diagnostics.Trace.WriteLine("Last Usage Report: " + config.UsageReportTimestamp + ", gathering new details");

	    UsageDetail details = GetDetails();
	    string value = details.ToString();
	    
	    Exception error = null;
	    bool sent = false;
	    // The notice goes to every controller, even after one succeeds. A success clears the kept
	    // error, so error ends up holding only a failure that came after the last success.
	    foreach (Controller c in config.Controllers) {
		try {
		    IStorageController controller = _controllerFactory.CreateController(c);
		    controller.Ems.SendEmsNotice("usage", value, 500);
		    error = null;
		    sent = true;
		} catch (Exception e) { error = e; }
	    }

	    // Throws only when no controller accepted the notice and at least one failed. With an
	    // empty controller list neither holds, so the timestamp is still saved. Example: A fails
	    // and B succeeds, which gives sent true and no throw.
	    if(!sent && error != null) {
		throw new ApplicationException("Unable to report usage data", error);
	    }

	    // The setters write both values back to the cluster registry.
	    config.UsageReportTimestamp = System.DateTime.Now;
	    config.UsageData = value;
	}

	private static UsageDetail GetDetails() {
	    Cluster clus = Cluster.Open();
	    var usage = new UsageDetail();
	    
	    // Cluster Properties
	    usage.WindowsVersion = System.Environment.OSVersion.Version.ToString();
	    usage.ClusterId = UsageReporter.ClusterId(clus);
	    usage.ClusterNodeCount = clus.GetNodeNames().Count();

	    // Resource Properties
	    var disks = new DiskService().GetNetAppDiskInfo().ToList();
	    // VM and SQL LUN counts use only the disks that are cluster disk resources, matched by
	    // cluster group; the CSV, protocol and OS type counts use every discovered disk.
	    var clusDisks = disks.OfType<ClusterDiskResource>();
	    
	    var resources = clus.GetResources().ToList();
	    
	    var vmResources = resources.Where(r => r.TypeName == "Virtual Machine").ToList();
	    usage.VmCount = vmResources.Count();
	    // A disk counts as a VM LUN when its cluster group belongs to any Virtual Machine
	    // resource. A group shared by two VMs is listed twice, but each disk is still counted
	    // once.
	    var vmGroups = vmResources.Select(r => r.GetStatus().GroupName).ToList();
	    var vmDisks = clusDisks.Where(d => vmGroups.Contains(d.ClusterGroup));
	    usage.VmLunCount = vmDisks.Count();
	    usage.CsvCount = disks.Count(d => d.HostVolumeIsCsv);

	    // SQL Server instances are the cluster's "SQL Server" resources.
	    var sqlResources = resources.Where(r => r.TypeName == "SQL Server").ToList();
	    usage.SqlInstanceCount = sqlResources.Count();
	    var sqlGroups = sqlResources.Select(r => r.GetStatus().GroupName).ToList();
	    var sqlDisks = clusDisks.Where(d => sqlGroups.Contains(d.ClusterGroup));
	    usage.SqlLunCount = sqlDisks.Count();
	    
	    usage.MetroClusterResourceCount = resources.Count(r => r.TypeName == "MetroCluster Resource");
	    
	    var smResources = resources.Where(r => r.TypeName == "SnapMirror Resource").ToList();
	    // The query is deferred, so each Count below reads the SnapMirror resources' private
	    // properties again; lowercasing lets "Sync…" and "sync…" count alike.
	    var schedules = from res in smResources
			    from prop in res.GetPrivateProperties()
			    where prop.Name == "Schedule" && prop.Value != null
			    select prop.Value.ToString().ToLower();
	    usage.SyncScheduleCount = schedules.Count( s => s.StartsWith("sync"));
	    usage.SemiScheduleCount = schedules.Count( s => s.StartsWith("semi"));
	    usage.SnapMirrorResourceCount = smResources.Count();
	    
	    // Disk Properties

	    usage.IScsiLunCount = disks.Count(d => d.IScsiTarget != null);
	    usage.FcpLunCount = disks.Count(d => d.FcpTarget != null);
	    usage.Windows2008LunCount = disks.Count(d => d.ControllerLunOsType == "windows_2008");
	    usage.HyperVLunCount = disks.Count(d => d.ControllerLunOsType == "hyper_v");
	    usage.WindowsGptLunCount = disks.Count(d => d.ControllerLunOsType == "windows_gpt");
	    usage.WindowsLunCount = disks.Count(d => d.ControllerLunOsType == "windows");
	    usage.ImageLunCount = disks.Count(d => d.ControllerLunOsType == "image");
	    usage.DefaultLunCount = disks.Count(d => d.ControllerLunOsType == "default");

	    return usage;
	}

	/// <summary>
	/// Hashes the cluster name, prefixed by the machine's DNS domain if it has one, as uppercase
	/// hex. Example: domain "dom" and cluster "c1" give "dom.c1", and an empty domain gives "c1". A
	/// hash of -1 prints as FFFFFFFF.
	/// </summary>
	private static string ClusterId(Cluster cluster) {
	    string domain = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
	    string cname = cluster.GetClusterName();
	    string qualifiedName = (String.IsNullOrEmpty(domain) ? "" : domain + ".") + cname;
	    return qualifiedName.GetHashCode().ToString("X");
	}
	
    }

    /// <summary>
    /// Holds the counts filled in by GetDetails; ToString turns them into one comma-separated line
    /// of short name:value pairs.
    /// </summary>
    public class UsageDetail {
	
	public string WindowsVersion;
	public string ClusterId;
	public int ClusterNodeCount;
	public int VmCount;
	public int VmLunCount;
	public int CsvCount;
	public int SqlInstanceCount;
	public int SqlLunCount;
	public int ControllerCount;
	public int SnapMirrorResourceCount;
	public int MetroClusterResourceCount;
	public int IScsiLunCount;
	public int FcpLunCount;
	public ILookup<string, ValriVik.HostUtilities.DiskDiscovery.DiskResource> LunTypes;
	public int Windows2008LunCount;
	public int HyperVLunCount;
	public int WindowsGptLunCount;
	public int ImageLunCount;
	public int DefaultLunCount;
	public int WindowsLunCount;
	public int SyncScheduleCount;
	public int SemiScheduleCount;

	public override string ToString() {
	    string[] values = {
			NewValue("WinVer", WindowsVersion)
		,	NewValue("ClusId", ClusterId)
		,	NewValue("ClusNodes", ClusterNodeCount)
		,	NewValue("Vms", VmCount)
		,	NewValue("VmLuns", VmLunCount)
		,	NewValue("Csvs", CsvCount)
		,	NewValue("SqlInsts", SqlInstanceCount)
		,	NewValue("SqlLuns", SqlLunCount)
		,	NewValue("Ctlrs", ControllerCount)
		,	NewValue("McRes", MetroClusterResourceCount)
		,	NewValue("SmRes", SnapMirrorResourceCount)
		,	NewValue("SyncSm", SyncScheduleCount)
		,	NewValue("SemiSm", SemiScheduleCount)
		,	NewValue("IscsiLuns", IScsiLunCount)
		,	NewValue("FcLuns", FcpLunCount)
		,	NewValue("W2k8Luns", Windows2008LunCount)
		,	NewValue("WinLuns", WindowsLunCount)
		,	NewValue("WGptLuns", WindowsGptLunCount)
		,	NewValue("HVLuns", HyperVLunCount)
		,	NewValue("DefLuns", DefaultLunCount)
		,	NewValue("ImgLuns", ImageLunCount)
		};
	    // Example: VmCount 3 and VmLunCount 5 appear as "…,Vms:3,VmLuns:5,…", and a null string
	    // field prints as an empty value such as "ClusId:".
	    return String.Join(",", values);
	}

	private string NewValue(string name, object value) {
	    return String.Format("{0}:{1}", name, value);
	}
    }
}
