/*
 * Lists the failover cluster's groups, leaving out core groups, so the user can pick one
 * application group. Next is enabled only while exactly one item is selected. MoveNext then starts
 * a new SnapMirrorManagementModel holding the group name and hands it to the ReplicationSourceStep
 * that this step built as its successor.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValriVik.ClusterResource.SnapMirror;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class ClusterGroupStep : WizardStepControlBase
    {
        public ClusterGroupStep(ILog logger)
            : base(new ReplicationSourceStep(logger), logger)
        {
            ShowPrevious = true;
            InitializeComponent();
            EnableNext = false;
        }

        /// <summary>
        /// Clears the list and resets Next before querying the cluster, so an earlier selection
        /// cannot carry over. If opening the cluster or reading its groups fails, the list stays
        /// empty and the error is shown and logged.
        /// </summary>
        public override void ActivateStep()
        {
            try
            {
                AppGroupBox.Items.Clear();
                EnableNext = false;


                Cluster myCluster = Cluster.Open();


                var groups = myCluster.GetGroups()
                    .Where(g => !g.IsCoreGroup());

                AppGroupBox.Items.AddRange(groups.Select(g => g.Name).ToArray());

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "An error occured loading the current step:\r\n" + ex.Message, "An unexpected error occured", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                 Logger.Error("An error occured:\r\n {0}", ex.ToString());
            }

        }

        /// <summary>
        /// Each call creates a fresh model, so values that later steps set on an earlier model are
        /// replaced when the user comes back and proceeds again.
        /// </summary>
        public override WizardStepControlBase MoveNext()
        {
            var model = new SnapMirrorManagementModel();
            model.ClusterGroup = AppGroupBox.Text;

            ((ReplicationSourceStep)NextStep).Model = model;
            return NextStep;
        }

        public override void Cancel()
        {
        }

        public override string Title
        {
            get { return "Select A Cluster Application Group"; }
        }

        private void AppGroupBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableNext = (AppGroupBox.SelectedItems.Count == 1);
            ButtonsUpdated();

        }   
    }
}
