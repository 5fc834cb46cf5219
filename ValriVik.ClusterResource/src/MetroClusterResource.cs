/*
 * Cluster resource that keeps a MetroCluster storage pair usable from this host. It reads
 * controller names, credentials and SSL flags from its property dictionary and talks to both
 * controllers through cached StorageController connections. When the primary cannot be reached, it
 * decides whether to force a takeover on the secondary. Online first checks the primary's cf
 * status. If that fails, it examines the secondary, forces a takeover on disaster when needed,
 * polls until takeover states settle, then waits for LUNs and rescans disks. IsAlive applies the
 * same disaster test without acting on it. Terminate sets a flag that ends the polling loops, and
 * SetProperties replaces values and drops the cached connections.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Reflection;
using NetApp.Ontapi.Filer.Cf;
using NetApp.Ontapi.Filer.Iscsi;
using NetApp.Ontapi.Filer.Lun73;
using NetApp.Ontapi.Filer.Aggr;
using System.Net.Security;
using System.Threading;
using NetApp.Ontapi.Filer.Ems;
using System.Security.Cryptography.X509Certificates;
using NetApp.Ontapi.Filer.Volume;
using NetApp.Ontapi.Filer.Fcp;
using Microsoft.Storage.Vds;
using System.Linq;

namespace ValriVik.ClusterResource
{

    public class MetroClusterResource : IResource
    {
        /// <summary>
        /// Property names match ignoring case under the current culture, so "primary controller"
        /// finds the "Primary Controller" entry.
        /// </summary>
        public MetroClusterResource(string name, IResourceHostService host)
        {
            this.Name = name;
            this.HostService = host;
            this.Properties = new Dictionary<string, ResourceProperty>(StringComparer.CurrentCultureIgnoreCase);
        }

        #region IResource Members

        public string Name { get; set; }
        public IResourceHostService HostService { get; set; }

        public IDictionary<string, ResourceProperty> Properties { get; private set; }

        #endregion

        #region Resource properties

        public string PrimaryControllerName
        {
            get { return this.PropertyValue(MetroClusterResourceType.PrimaryControllerKey); }
            set { this.SetPropertyValue(MetroClusterResourceType.PrimaryControllerKey, value); }
        }

        public string PrimaryUsername
        {
            get { return this.PropertyValue(MetroClusterResourceType.PrimaryUserKey); }
            set { this.SetPropertyValue(MetroClusterResourceType.PrimaryUserKey, value); }
        }

        /// <summary>
        /// The password is stored encrypted in Properties. The getter decrypts it through
        /// ResourceCrypto, and the setter encrypts before storing, so the dictionary never holds
        /// clear text for this key.
        /// </summary>
        public string PrimaryPassword
        {
            get { return this.SecurePropertyValue(MetroClusterResourceType.PrimaryPasswordKey); }
            set { this.SetSecurePropertyValue(MetroClusterResourceType.PrimaryPasswordKey, value); }
        }

        /// <summary>
        /// A missing key reads as an empty string, which TryParse rejects, so an unset or malformed
        /// flag means false. The setter stores "True" or "False".
        /// </summary>
        public bool PrimaryRequireSSL
        {
            get
            {
                bool ssl = false;
                bool.TryParse(this.PropertyValue(MetroClusterResourceType.PrimaryRequireSSLKey), out ssl);
                return ssl;
            }
            set { this.SetPropertyValue(MetroClusterResourceType.PrimaryRequireSSLKey, value.ToString()); }
        }

        public string SecondaryControllerName
        {
            get { return this.PropertyValue(MetroClusterResourceType.SecondaryControllerKey); }
            set { this.SetPropertyValue(MetroClusterResourceType.SecondaryControllerKey, value); }
        }

        public string SecondaryUsername
        {
            get { return this.PropertyValue(MetroClusterResourceType.SecondaryUserKey); }
            set { this.SetPropertyValue(MetroClusterResourceType.SecondaryUserKey, value); }
        }

        public string SecondaryPassword
        {
            get { return this.SecurePropertyValue(MetroClusterResourceType.SecondaryPasswordKey); }
            set { this.SetSecurePropertyValue(MetroClusterResourceType.SecondaryPasswordKey, value); }
        }

        public bool SecondaryRequireSSL
        {
            get
            {
                bool ssl = false;
                bool.TryParse(this.PropertyValue(MetroClusterResourceType.SecondaryRequireSSLKey), out ssl);
                return ssl;
            }
            set { this.SetPropertyValue(MetroClusterResourceType.SecondaryRequireSSLKey, value.ToString()); }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Set by Terminate and read on every pass of the polling loops in Online and WaitForLuns.
        /// Open and Close reset it so a later Online can poll again.
        /// </summary>
        private bool terminating = false;
        /// <summary>
        /// Slot 0 holds the primary and slot 1 the secondary, indexed by ControllerRole. Null means
        /// not yet connected or cleared by Disconnect.
        /// </summary>
        private StorageController[] _controllers = new StorageController[2];
        private object _controllerLock = new object();
        private ResourceCrypto crypto = new ResourceCrypto();

        #endregion

        #region Resource property methods
        /// <summary>
        /// A missing key gives string.Empty rather than null; the SSL getters and
        /// SecurePropertyValue rely on this.
        /// </summary>
        public string PropertyValue(string name)
        {
            if (!this.Properties.ContainsKey(name))
            {
                return string.Empty;
            }
            return this.Properties[name].Value;
        }

        /// <summary>
        /// Replaces any existing entry, so the stored ResourceProperty object is always a new one
        /// rather than the old one mutated.
        /// </summary>
        public void SetPropertyValue(string name, string value)
        {
            this.Properties[name] = new ResourceProperty { Name = name, Value = value };
        }

        private void SetSecurePropertyValue(string name, string value)
        {
            this.SetPropertyValue(name, this.crypto.ToSecureText(value));
        }

        /// <summary>
        /// An empty value skips decryption and is returned as is, so an unset password reads as "".
        /// </summary>
        private string SecurePropertyValue(string name)
        {
            string value = this.PropertyValue(name);
            if (!string.IsNullOrEmpty(value))
            {
                return this.crypto.ToClearText(value);
            }
            return value;
        }

        #endregion

        #region Resource lifecycle

        public void Open()
        {
            HostService.Log(ResourceLogLevel.Debug, "MetroClusterResource.Open()");
            // Clears any earlier Terminate so the next Online's wait loops are not cut short.
            terminating = false;
        }

        public void Close()
        {
            terminating = false;
        }

        /// <summary>
        /// If the primary already answers cf status, Online only rescans disks. Otherwise the
        /// secondary must answer. A takeover may be forced, and Online polls until the secondary
        /// leaves its transitional states. Online succeeds only if the primary connection then
        /// answers.
        /// </summary>
        public ResourceState Online()
        {
            HostService.Log(ResourceLogLevel.Debug, "MetroClusterResource.Online()");

            if (LooksAlive())
            {
                RescanDisks();
                return ResourceState.ClusterResourceOnline;
            }

            // If the secondary cannot be reached either, no takeover decision is possible and the
            // resource is reported failed.
            var cfStatus = GetCfStatus(ControllerRole.Secondary);
            if (IsNullOrError(cfStatus))
            {
                this.HostService.Log(ResourceLogLevel.Severe, "Resource Failed! Could not get secondary cluster state");
                return ResourceState.ClusterResourceFailed;
            }

            StorageController secondaryController = GetController(ControllerRole.Secondary);

            try
            {
                // Exceptions from the failover or the polling are logged by the catch below and go
                // no further; the LooksAlive check after it decides the outcome.
                FailoverIfNeeded(secondaryController, cfStatus);

                string cfState;
                // Polls every 300 ms while the secondary reports TAKEOVER SCHEDULED, TAKEOVER
                // STARTED, WAITING or GIVEBACK STARTED. Any other state, a failed status read or
                // Terminate ends the loop. A secondary that stays in WAITING keeps the loop
                // running until its state changes or Terminate is called.
                do
                {
                    Thread.Sleep(300);
                    cfStatus = GetCfStatus(ControllerRole.Secondary);
                    if (IsNullOrError(cfStatus))
                    {
                        this.HostService.Log(ResourceLogLevel.Severe, "Resource Failed! Could not get secondary cluster state");
                        return ResourceState.ClusterResourceFailed;
                    }
                    // Upper-casing makes the comparisons in the loop condition ignore case.
                    cfState = cfStatus.State.ToUpper();

                }
                while (!terminating && ((cfState == "TAKEOVER SCHEDULED") || (cfState == "TAKEOVER STARTED") || (cfState == "WAITING") || (cfState == "GIVEBACK STARTED")));

            }
            catch (Exception ex)
            {
                HostService.Log(ResourceLogLevel.Error, "Error checking state of secondary controller: {0}", ex.ToString());
            }

            // Even after a forced takeover, success depends only on whether the primary-role
            // connection now returns a cf status without error.
            if (!LooksAlive()) { return ResourceState.ClusterResourceFailed; }

            // Reports online-pending, passing 0 as the second argument, before the LUN wait, which
            // has no time limit.
            HostService.SetResourceStatus(ResourceState.ClusterResourceOnlinePending, 0);
            // WaitForLuns rethrows its errors and is outside the try above, so a LUN query failure
            // leaves Online as an exception.
            WaitForLuns();
            RescanDisks();
            return ResourceState.ClusterResourceOnline;
        }

        /// <summary>
        /// A null status comes from GetCfStatus catching an exception; a nonzero Errno is an error
        /// reported by the controller itself.
        /// </summary>
        private static bool IsNullOrError(CfStatusResult status)
        {
            return (null == status) || (status.Errno != 0);
        }

        /// <summary>
        /// Loops until no volumes are onlining and at least one LUN exists, polling each second;
        /// with no LUNs at all it polls until Terminate stops it.
        /// </summary>
        private void WaitForLuns()
        {
            // These starting values force at least one query, because the loop condition is true
            // until a reply shows no onlining volumes and at least one LUN.
            bool onlining = true;
            int numLuns = 0;
            try
            {
                StorageController primaryController = GetController(ControllerRole.Primary);
                while ((onlining || (numLuns == 0)) && !terminating)
                {
                    LunListInfoResult result = primaryController.Invoke(new LunListInfo());

                    // When the controller leaves the onlining flag unset, volumes are treated as
                    // not onlining.
                    onlining = result.AreVolsOnlining ?? false;
                    numLuns = result.Luns.Length;

                    var paths = result.Luns.Select(lun => lun.Path).ToArray();
                    Thread.Sleep(1000);
                }
                Thread.Sleep(2000); // give the luns a second to make it to windows after they are present on our nodes
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so the caller sees the original
                // exception.
                HostService.Log(ResourceLogLevel.Error, "Error waiting for LUN online {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the controller explicitly reports the iSCSI service unavailable.
        /// Unknown availability, or an exception, gives false.
        /// </summary>
        private bool CheckIscsiOnlining(StorageController primaryController)
        {
            try
            {
                IscsiServiceStatusResult result = primaryController.Invoke(new IscsiServiceStatus());
                return !(result.IsAvailable ?? true);
            }
            catch (Exception ex)
            {
                HostService.Log(ResourceLogLevel.Error, "Unable to check ISCSI Status: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Asks the disk service to re-enumerate and refresh so disks presented by the controllers
        /// become visible to Windows. Each call blocks for at least the 5 s sleep after the
        /// refresh.
        /// </summary>
        private static void RescanDisks()
        {
            ServiceLoader loader = new ServiceLoader();
            Service service = loader.LoadService(null);
            service.WaitForServiceReady();
            service.Reenumerate();
            service.Refresh();
            Thread.Sleep(5000); // wait 5 secs for enum, since no event signals that enum is finished.
        }

        public void Offline()
        {
            HostService.Log(ResourceLogLevel.Debug, "MetroClusterResource.Offline()");
        }

        /// <summary>
        /// Only raises the flag. A running loop sees it on its next check, after the current 300 ms
        /// or 1 s sleep. WaitForLuns still sleeps its final 2 s.
        /// </summary>
        public void Terminate()
        {
            terminating = true;
        }

        #endregion


        #region Resource properties and methods

        /// <summary>
        /// Only the primary connection is checked. A thrown error or a nonzero errno both count as
        /// not alive.
        /// </summary>
        public bool LooksAlive()
        {
            CfStatusResult cfStatus = GetCfStatus(ControllerRole.Primary);

            return !IsNullOrError(cfStatus);
        }

        /// <summary>
        /// Exceptions become null after a warning is logged. Controller errors are returned with
        /// their errno, so callers use IsNullOrError to cover both cases. The first call for either
        /// role opens both connections through GetController.
        /// </summary>
        private CfStatusResult GetCfStatus(ControllerRole role)
        {
            StorageController controller = GetController(role);

            CfStatusResult result;
            try
            {
                result = controller.Invoke(new CfStatus());
            }
            catch (Exception ex)
            {
                HostService.Log(ResourceLogLevel.Warning, "Could not get {0} cluster state: {1}", role, ex.Message);
                return null;
            }

            if (result.Errno == 0)
            {
                HostService.Log(ResourceLogLevel.Information, "{0} cluster state: {1}, Interconnect Up:{2}", role, result.State, result.IsInterconnectUp);

            }
            else
            {
                HostService.Log(ResourceLogLevel.Warning, "Could not get {0} cluster state: {1}", role, result.FailureReason);
            }

            return result;
        }

        /// <summary>
        /// Returns false only when the secondary cannot be reached or the disaster test holds.
        /// Those are the two cases where Online would either fail or force a takeover.
        /// </summary>
        public bool IsAlive()
        {
            var primaryCfStatus = GetCfStatus(ControllerRole.Primary);
            // force a failover if we can't talk to the primary controller
            if (!IsNullOrError(primaryCfStatus))
            {
                return true;
            }

            StorageController secondaryController = GetController(ControllerRole.Secondary);
            var secondaryCfStatus = GetCfStatus(ControllerRole.Secondary);

            // if we can't get the secondary's cf_status either, the resource has failed
            if (IsNullOrError(secondaryCfStatus))
            {
                this.HostService.Log(ResourceLogLevel.Severe, "Resource Failed! Could not get secondary cluster state");
                return false;
            }

            if (IsDisasterScenario(secondaryController, secondaryCfStatus))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Forces a takeover only when IsDisasterScenario holds; otherwise it logs the secondary's
        /// name and returns false without changing anything.
        /// </summary>
        private bool FailoverIfNeeded(StorageController secondaryController, CfStatusResult secondaryCfStatus)
        {
            if (IsDisasterScenario(secondaryController, secondaryCfStatus))
            {
                InitiateFailover(secondaryController);
                return true;
            }

            HostService.Log(ResourceLogLevel.Information, "Cluster failover conditions not met for {0}", this.SecondaryControllerName);
            return false;
        }

        /// <summary>
        /// Both conditions must hold. The interconnect must be reported down with state ERROR or
        /// WAITING, and the secondary's root aggregate mirror must be degraded or resynchronizing.
        /// The second test queries the controller, and the &amp;&amp; skips it when the cf status
        /// does not qualify.
        /// </summary>
        private bool IsDisasterScenario(StorageController secondaryController, CfStatusResult result)
        {
            return (this.CfStatusIndicatesNeededCFOD(result) && this.IsRootAggrMirrorDegraded(secondaryController));
        }

        /// <summary>
        /// Sends an EMS autosupport record first, whose failures are ignored, and then the forced
        /// takeover. The takeover's errno only chooses the log message; nothing is returned to the
        /// caller.
        /// </summary>
        private void InitiateFailover(StorageController secondaryController)
        {
            this.HostService.Log(ResourceLogLevel.Warning, "Initiating Cluster Failover on Disaster on surviving controller {0}", this.SecondaryControllerName);
            this.EmsAutosupportLog(secondaryController, Assembly.GetExecutingAssembly().GetName().Version.ToString(), true, "Windows Failover MetroCluster Resource", Dns.GetHostName(), "Initiating failover on disaster from windows cluster because partner is down and mirrors are degraded.", 100, "Windows Failover MetroCluster Resource", 4);
            // An exception from the takeover call is not caught here and reaches the caller's
            // handler, which in Online is its general catch.
            CfForceTakeoverResult takeOverResult = ForceTakeOver(secondaryController);
            if (takeOverResult.Errno != 0)
            {
                this.HostService.Log(ResourceLogLevel.Severe, "Cluster failover on disaster failed for {0}: {1}", this.SecondaryControllerName, takeOverResult.FailureReason);
            }
            else
            {
                this.HostService.Log(ResourceLogLevel.Warning, "Cluster failover on disaster succeeded for {0}", this.SecondaryControllerName);
            }
        }

        private static CfForceTakeoverResult ForceTakeOver(StorageController secondaryController)
        {
            return secondaryController.Invoke(new CfForceTakeover { Disaster = true });
        }

        public bool ValidateProperties(IList<ResourceProperty> properties)
        {
            return true;
        }

        /// <summary>
        /// Each incoming property is cloned and replaces the entry with the same name, ignoring
        /// case. Keys missing from the list keep their current values.
        /// </summary>
        public void SetProperties(IList<ResourceProperty> properties)
        {
            if (!ValidateProperties(properties))
            {
                throw new InvalidOperationException("Cluster resource properties cannot be set because they are missing/invalid.");
            }
            foreach (var property in properties)
            {
                this.Properties[property.Name] = property.Clone();
            }

            // Without this, GetController would keep using connections opened with the old
            // hostnames, credentials or SSL setting.
            Disconnect();
        }
        #endregion ResourceProperties

        #region Controller Access

        /// <summary>
        /// Clears the slots under the same lock that GetController uses to fill them, so a reset
        /// cannot interleave with a half-finished reconnect.
        /// </summary>
        private void Disconnect()
        {
            lock (_controllerLock)
            {
                for (int i = 0; i < _controllers.Length; i++)
                {
                    _controllers[i] = null;
                }
            }
        }

        private enum ControllerRole : int { Primary = 0, Secondary = 1 }

        /// <summary>
        /// A lock-free read returns an existing connection. A miss takes the lock and checks again,
        /// then rebuilds both connections, replacing the other role's connection as well. If
        /// opening the secondary throws, the primary slot keeps its new connection and the
        /// secondary stays null, so the next secondary request rebuilds both.
        /// </summary>
        private StorageController GetController(ControllerRole role)
        {
            StorageController controller = _controllers[(int)role];
            if (controller != null)
            {
                return controller;
            }
            lock (_controllerLock)
            {
                if (_controllers[(int)role] != null)
                {
                    return _controllers[(int)role];
                }

                _controllers[(int)ControllerRole.Primary] =
                    CreateController(PrimaryControllerName, PrimaryUsername, PrimaryPassword, PrimaryRequireSSL);
                _controllers[(int)ControllerRole.Secondary] =
                    CreateController(SecondaryControllerName, SecondaryUsername, SecondaryPassword, SecondaryRequireSSL);
                return _controllers[(int)role];
            }
        }

        /// <summary>
        /// Opens the connection immediately, so a bad hostname or credential fails here rather than
        /// on first use. The log names the host and user but not the password.
        /// </summary>
        private StorageController CreateController(string hostname, string user, string pass, bool RequireSSL)
        {
            StorageController controller = new StorageController();
            this.HostService.Log(ResourceLogLevel.Information, "Opening connection to controller {0}, user {1}", hostname, user);
            controller.Open(hostname, user, pass, RequireSSL);
            return controller;
        }

        #endregion

        #region CFOD reasons methods

        /// <summary>
        /// Only an interconnect explicitly reported down qualifies; true or null returns false at
        /// once. The state must then equal ERROR or WAITING, ignoring case.
        /// </summary>
        private bool CfStatusIndicatesNeededCFOD(CfStatusResult cfStatus)
        {
            if (null == cfStatus) return false;
            if (false != cfStatus.IsInterconnectUp) return false; // interconnect is up or unknown - no need
            var cfState = cfStatus.State;

            bool isError = "ERROR".Equals(cfState, System.StringComparison.InvariantCultureIgnoreCase);
            bool isWaiting = "WAITING".Equals(cfState, System.StringComparison.InvariantCultureIgnoreCase);
            return isError || isWaiting;

        }

        /// <summary>
        /// Returns "" on an errno or an exception, which GetRootAggr treats as an unknown root
        /// volume.
        /// </summary>
        private string GetRootVolumeName(StorageController controller)
        {
            string volumeName = "";
            try
            {
                VolumeGetRootNameResult getRootName = controller.Invoke(new VolumeGetRootName());
                if (getRootName.Errno == 0)
                {
                    volumeName = getRootName.Volume;
                }
                else
                {
                    HostService.Log(ResourceLogLevel.Error, "GetRootVolumeName error: errno = {0} reason = {1}", getRootName.Errno, getRootName.FailureReason);
                }
            }
            catch (Exception ex)
            {
                HostService.Log(ResourceLogLevel.Error, "Failure determining the root aggregate: {0}", ex.Message);
                HostService.Log(ResourceLogLevel.Information, "Failure determining the root aggregate: {0}", ex.ToString());
            }
            return volumeName;
        }

        /// <summary>
        /// The volume filter is left unset when volumeName is null. A controller error gives an
        /// empty array, but an exception from Invoke propagates to the caller.
        /// </summary>
        private VolumeInfo[] GetVolumeList(StorageController controller, string volumeName)
        {
            VolumeInfo[] volumes = new VolumeInfo[] { };

            VolumeListInfo getVolumeListInfo = new VolumeListInfo();
            if (volumeName != null)
            {
                getVolumeListInfo.Volume = volumeName;
            }

            VolumeListInfoResult getVolumeListInfoResult = controller.Invoke(getVolumeListInfo);
            if (getVolumeListInfoResult.Errno == 0)
            {
                volumes = getVolumeListInfoResult.Volumes;
            }
            else
            {
                HostService.Log(ResourceLogLevel.Error, "GetVolumeList error getting volume list: errno = {0} reason = {1}", getVolumeListInfoResult.Errno, getVolumeListInfoResult.FailureReason);
            }

            return volumes;
        }

        private AggrInfo[] GetAggregateList(StorageController controller, string aggregateName)
        {
            AggrInfo[] aggregates = new AggrInfo[] { };

            AggrListInfo getAggregateListInfo = new AggrListInfo();
            getAggregateListInfo.Aggregate = aggregateName;

            AggrListInfoResult getAggregateListInfoResult = controller.Invoke(getAggregateListInfo);
            if (getAggregateListInfoResult.Errno == 0)
            {
                aggregates = getAggregateListInfoResult.Aggregates;
            }
            else
            {
                HostService.Log(ResourceLogLevel.Error, "GetAggregateList error getting aggregate list: errno = {0} reason = {1}", getAggregateListInfoResult.Errno, getAggregateListInfoResult.FailureReason);
            }

            return aggregates;
        }

        private bool IsRootAggrMirrorDegraded(StorageController controller)
        {
            return IsAggrMirrorDegraded(GetRootAggr(controller));
        }

        /// <summary>
        /// Follows a chain of lookups: root volume name, then its volume record (exactly one
        /// required), then its containing aggregate, then that aggregate's record (exactly one
        /// required). Any gap is logged and gives null.
        /// </summary>
        private AggrInfo GetRootAggr(StorageController controller)
        {
            string rootVolumeName = GetRootVolumeName(controller);
            if (String.IsNullOrEmpty(rootVolumeName))
            {
                HostService.Log(ResourceLogLevel.Error, "Unable to determine root volume");
                return null;
            }

            VolumeInfo[] volumes = GetVolumeList(controller, rootVolumeName);
            if ((volumes.Length != 1))
            {
                HostService.Log(ResourceLogLevel.Error, "Unable to retrieve info for root volume '{0}'", rootVolumeName);
                return null;
            }

            var aggregateName = volumes[0].ContainingAggregate;
            if (String.IsNullOrEmpty(aggregateName))
            {
                // A traditional volume with no containing aggregate has its own name used as the
                // aggregate name for the lookup.
                if (volumes[0].Type.ToUpper() == "TRAD")
                {
                    aggregateName = rootVolumeName;
                }
                else
                {
                    HostService.Log(ResourceLogLevel.Error, "Unable to determine parent aggregate for root volume '{0}'", rootVolumeName);
                    return null;
                }
            }

            AggrInfo[] aggregates = GetAggregateList(controller, aggregateName);
            if (aggregates.Length != 1)
            {
                HostService.Log(ResourceLogLevel.Error, "Unable to retrieve root aggregate '{0}' from root volume '{1}'", aggregateName, rootVolumeName);
                return null;
            }

            HostService.Log(ResourceLogLevel.Information, "Discovered root aggregate '{0}'({1}) and root volume '{2}'", aggregateName, aggregates[0].MirrorStatus, rootVolumeName);
            return aggregates[0];
        }

        /// <summary>
        /// A null aggregate counts as not degraded, so failing to discover the root aggregate
        /// blocks a forced takeover. Both "mirror degraded" and "mirror resynchronizing" count as
        /// degraded, ignoring case.
        /// </summary>
        private bool IsAggrMirrorDegraded(AggrInfo aggrInfo)
        {
            if (null == aggrInfo)
            {
                return false;
            }
            var mirrorStatus = aggrInfo.MirrorStatus;
            HostService.Log(ResourceLogLevel.Information, "Aggregate '{0}' mirror status is '{1}'", aggrInfo.Name, mirrorStatus);

            return
                mirrorStatus.Equals("mirror degraded", StringComparison.InvariantCultureIgnoreCase)
                ||
                mirrorStatus.Equals("mirror resynchronizing", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Every failure while sending is swallowed, so a failed EMS record never stops the
        /// takeover that follows it.
        /// </summary>
        private void EmsAutosupportLog(StorageController controller, string appVersion, bool autosupport, string category, string computerName, string eventDescription, int eventID, string eventSource, int logLevel)
        {
            HostService.Log(ResourceLogLevel.Information, "EMS Auto Support: {0}", eventDescription);
            try
            {
                var emsLog = new EmsAutosupportLog();
                emsLog.AppVersion = appVersion;
                emsLog.AutoSupport = autosupport;
                emsLog.Category = category;
                emsLog.ComputerName = computerName;
                emsLog.EventDescription = eventDescription;
                emsLog.EventId = eventID;
                emsLog.EventSource = eventSource;
                emsLog.LogLevel = logLevel;
                controller.Invoke(emsLog);
            }
            catch { }
        }
        #endregion
    }

}
