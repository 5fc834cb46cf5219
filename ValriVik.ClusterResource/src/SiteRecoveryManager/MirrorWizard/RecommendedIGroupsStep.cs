/*
 * Lets the user choose, for each of the two sites, which igroups on that site's controller to use,
 * then hands the choice to the progress step. ActivateStep resolves both sites from their
 * controllers, looks up the initiators of every cluster node, and builds one tree per site where
 * each igroup lists the cluster nodes whose initiators it contains. Igroups holding another site's
 * hosts are disabled, igroups mapped to a source LUN are locked, checking an igroup disables those
 * of another type, and Next is enabled only when the checked igroups cover every node at both
 * sites.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using NetApp.Ontapi;
using NetApp.Ontapi.Filer;
using NetApp.Ontapi.Filer.C;
using NetApp.Ontapi.Filer.Diag;
using NetApp.Ontapi.Filer.Lun;
using NetApp.Ontapi.Filer.Nfs;
using NetApp.Ontapi.Filer.Vfiler;
using NetApp.Ontapi.Filer.Vol;
using NetApp.Ontapi.Security;

using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.SnapMirror;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class RecommendedIGroupsStep : WizardStepControlBase
    {
        /// <summary>
        /// One lookup result per cluster node of each site, filled in ActivateStep and read by
        /// ValidateSelections.
        /// </summary>
        private List<HbaInfo> _localInitiators;
        private List<HbaInfo> _remoteInitiators;
        
        public SnapMirrorManagementModel Model { get; set; }
        InitiatorLookupProvider _initiatorLookup = new InitiatorLookupProvider();

        /// <summary>
        /// The progress step built here is this step's next step; Next starts disabled until
        /// ValidateSelections enables it.
        /// </summary>
        public RecommendedIGroupsStep(ILog logger)
            :base(new ProgressStep(logger), logger)
        {
            InitializeComponent();
            ShowPrevious = true;
            ShowFinish = false;
            EnableNext = false;
        }

        public override string Title
        {
            get { return "Select Igroups"; }
        }

        public override void ActivateStep()
        {
            try
            {
                var localSite = Model.Config.GetSiteForController(Model.LocalPath.Controller);
                var remoteSite = Model.Config.GetSiteForController(Model.RemotePath.Controller);

                SourceLabel.Text = localSite.Name;
                DestinationLabel.Text = remoteSite.Name;

                _localInitiators = localSite.Nodes.Select(n => _initiatorLookup.LookupInitiatorsForHost(n)).ToList();
                _remoteInitiators = remoteSite.Nodes.Select(n => _initiatorLookup.LookupInitiatorsForHost(n)).ToList();
                
                // Each tree gets its own site's initiators as hosts and the other site's as those
                // that rule an igroup out.
                LoadIGroups(Model.SourceController, _localInitiators, _remoteInitiators, SourceIGroupTree);
                LoadIGroups(Model.RemoteController, _remoteInitiators, _localInitiators, DestinationIGroupTree);

                // Locking runs after loading because it searches nodes already in the source tree.
                LockMappedGroups();

                EnableNext = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,
                                "An error occured loading the current step:\r\n" + ex.Message,
                                "An unexpected error occured",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                Logger.Error("An error occured:\r\n {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Only the first LUN in the local volume with Mapped true is examined (a null Mapped
        /// counts as false). Source-tree igroups mapped to it are moved to the top and locked;
        /// igroups not in the tree are left alone.
        /// </summary>
        private void LockMappedGroups()
        {
            var lun = Model.SourceController.Lun.GetLunsByVolume(Model.LocalPath.Volume).Where(l => l.Mapped ?? false).FirstOrDefault();

            if (lun != null)
            {
                var maps = Model.SourceController.Lun.GetMappedIgroups(lun.Path);

                ILookup<string, string> mapNames = maps.Select(m => m.InitiatorGroupName).ToLookup(n =>n);

                var igroupNodes = SourceIGroupTree.Nodes.OfType<IGroupNode>().Where(ign => mapNames.Contains(ign.Name));

                foreach (IGroupNode node in igroupNodes)
                {
                    LockGroupNode(node);
                }
            }
        }

        /// <summary>
        /// Removing then inserting at index 0 moves the node to the top. GetSelectedGroups skips
        /// locked nodes, so a locked igroup is never passed on even when checked.
        /// </summary>
        private void LockGroupNode(IGroupNode node)
        {
            SourceIGroupTree.Nodes.Remove(node);
            SourceIGroupTree.Nodes.Insert(0, node);
            node.Locked = true;
            node.ToolTipText = "This igroup is already mapped to source LUNs";
        }

        /// <summary>
        /// Order matters: the other site's hosts are added first, so any igroup with children at
        /// that point holds a foreign initiator and is marked cross-site and disabled. Then this
        /// site's hosts are added. Usable igroups are listed first, cross-site ones after, and
        /// igroups matching no host at either site are left out. Example: g1 holds only local node
        /// A's initiator and g2 remote node R's; g2 is disabled, g1 is usable with child A.
        /// </summary>
        private void LoadIGroups(IStorageController controller, IList<HbaInfo> hostInitiators, IList<HbaInfo> remoteInitiators, CheckBoxTreeView iGroupTree)
        {
            iGroupTree.Nodes.Clear();

            var iGroups = controller.IGroup.GetIGroups();

            var allIGroupNodes = iGroups.Select(ig => new IGroupNode(ig)).ToList();

            AddHostsToNodes(remoteInitiators, allIGroupNodes);

            var notApplicable = allIGroupNodes.Where(ign => ign.Nodes.Count > 0).ToList();

            foreach (var igroup in notApplicable)
            {
                igroup.CrossSite = true;
                igroup.Enabled = false;
                igroup.ToolTipText = "This igroup is not usable because it includes hosts at another site";
            }

            AddHostsToNodes(hostInitiators, allIGroupNodes);

            var applicableNodes = allIGroupNodes.Where(ign => ign.Nodes.Count > 0).Except(notApplicable).ToList();

            iGroupTree.Nodes.AddRange(applicableNodes.ToArray());
            iGroupTree.Nodes.AddRange(notApplicable.ToArray());

            iGroupTree.ExpandAll();
        }

        /// <summary>
        /// Each initiator entry adds its node name to every igroup containing it, so a host matched
        /// by several igroups appears under each.
        /// </summary>
        private static void AddHostsToNodes(IList<HbaInfo> hostInitiators, List<IGroupNode> allIGroupNodes)
        {
            foreach (var initiator in hostInitiators)
            {
                var applicable = allIGroupNodes.Where(ign => IsInitiatorInIGroup(initiator, ign.IGroup)).ToList();

                foreach (var ign in applicable)
                {
                    ign.AddClusterNode(initiator.Node);
                }
            }
        }

        /// <summary>
        /// An igroup initiator matches when it equals the host's iSCSI IQN or any of its port name
        /// strings.
        /// </summary>
        private static bool IsInitiatorInIGroup(HbaInfo hostInitiator, InitiatorGroupInfo iGroup)
        {
            var igroupInitiators = iGroup.Initiators.Select(i => i.InitiatorName);
            return igroupInitiators.Any(i => i.Equals(hostInitiator.IscsiIqn) || hostInitiator.PortNameStrings.Any(p => p.Equals(i)));
        }

        /// <summary>
        /// Only checked, enabled and unlocked igroup names go to the model; the cast holds because
        /// the constructor passed a ProgressStep as the next step.
        /// </summary>
        public override WizardStepControlBase MoveNext()
        {
            Model.SourceIgroups = GetSelectedGroups(SourceIGroupTree);
            Model.DestinationIgroups = GetSelectedGroups(DestinationIGroupTree);

            ((ProgressStep)NextStep).Model = Model;
            return NextStep;
        }

        private List<string> GetSelectedGroups(CheckBoxTreeView tree)
        {
            return tree.Nodes.OfType<IGroupNode>().Where(ign => ign.Checked && ign.Enabled && !ign.Locked).Select(ign => ign.Name).ToList();
        }

        /// <summary>
        /// Exceptions are logged and swallowed, so a failure while checking never leaves the tree
        /// event.
        /// </summary>
        private void IGroupTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                ToggleProtocols(sender, e);
                ValidateSelections();
            }
            catch (Exception ex)
            {
                Logger.Error("Error selecting IGroups: {0}", ex);
            }
        }

        /// <summary>
        /// Next is enabled only when every node of each site appears under some checked igroup in
        /// that site's tree; checked locked igroups count here though MoveNext drops them. Example:
        /// with the remote site covered and local nodes A and B, checking an igroup listing only A
        /// keeps Next disabled, and checking one listing B enables it. A site with no nodes always
        /// counts as covered.
        /// </summary>
        private void ValidateSelections()
        {
            var selectedSourceHosts = GetSelectedHosts(SourceIGroupTree);
            var selectedRemoteHosts = GetSelectedHosts(DestinationIGroupTree);

            var localCovered = _localInitiators.All(li => selectedSourceHosts.Contains(li.Node));
            var remoteCovered = _remoteInitiators.All(li => selectedRemoteHosts.Contains(li.Node));

            EnableNext = localCovered && remoteCovered;
            ButtonsUpdated();
        }

        /// <summary>
        /// Checking an igroup unchecks and disables every igroup of a different type in the same
        /// tree, so one site keeps one protocol; each Checked change made there raises AfterCheck
        /// again. When no top-level node stays checked, every non-cross-site igroup is re-enabled.
        /// </summary>
        private void ToggleProtocols(object sender, TreeViewEventArgs e)
        {
            CheckBoxTreeView tree = (CheckBoxTreeView)sender;
            
            var node = e.Node as IGroupNode;

            if (node != null)
            {
                if (node.Checked)
                {
                    string igroupProtocol = node.IGroup.InitiatorGroupType;
                    
                    SetIGroupType(igroupProtocol, tree);
                }
            }

            if (!tree.Nodes.OfType<TreeNode>().Any(ign => ign.Checked))
            {
                ResetIGroupTypes(tree);
            }
        }

        /// <summary>
        /// Keys are host node texts, the cluster node names added by AddClusterNode; a host under
        /// several checked igroups gets several entries under one key.
        /// </summary>
        private static ILookup<string, TreeNode> GetSelectedHosts(CheckBoxTreeView tree)
        {
            return tree.Nodes.OfType<IGroupNode>().Where(ign => ign.Checked).SelectMany(ign => ign.Nodes.OfType<TreeNode>()).ToLookup(hostNode => hostNode.Text);
        }

        /// <summary>
        /// Clears the tooltip of every non-cross-site igroup, including the text LockGroupNode set
        /// on locked ones.
        /// </summary>
        private void ResetIGroupTypes(CheckBoxTreeView tree)
        {
            foreach (IGroupNode node in tree.Nodes.OfType<IGroupNode>())
            {
                if (!node.CrossSite)
                {
                    node.Enabled = true;
                    node.ToolTipText = "";
                }
            }
        }

        private void SetIGroupType(string iGroupType, CheckBoxTreeView tree)
        {
            foreach (IGroupNode node in tree.Nodes.OfType<IGroupNode>())
            {
                if (node.IGroup.InitiatorGroupType != iGroupType)
                {
                    node.Checked = false;
                    node.Enabled = false;
                    if (!node.CrossSite)
                    {
                        node.ToolTipText = "This igroup is not usable because another protocol is already selected for this site";
                    }
                }
                else if(!node.CrossSite)
                {
                    node.Enabled = true;
                }
            }
        }
    }
    
    /// <summary>
    /// Name holds the bare igroup name, used by LockMappedGroups and GetSelectedGroups, while Text
    /// adds the type for display, e.g. "grp1 (iscsi)". Children are cluster node names; CrossSite
    /// is set by LoadIGroups.
    /// </summary>
    public class IGroupNode: CheckBoxTreeNode
    {
        public InitiatorGroupInfo IGroup;
        public bool CrossSite; 
        
        public IGroupNode(InitiatorGroupInfo iGroup)
        {
            IGroup = iGroup;
            this.Name = iGroup.InitiatorGroupName;
            Text = iGroup.InitiatorGroupName + " (" + iGroup.InitiatorGroupType + ")";
        }

        internal void AddClusterNode(string clusterNode)
        {
            Nodes.Add(clusterNode);
        }
    }
}
