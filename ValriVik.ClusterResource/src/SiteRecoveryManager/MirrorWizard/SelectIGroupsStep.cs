/*
 * Lists the initiator groups on the destination controller held in Model.RemoteController and lets
 * the user check any of them. MoveNext stores the checked names in Model.DestinationIgroups and
 * hands the model to the ProgressStep built as this step's successor.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.SnapMirror;
using NetApp.Ontapi.Filer.Lun;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class SelectIGroupsStep : WizardStepControlBase
    {
        public SelectIGroupsStep(ILog logger)
            : base(new ProgressStep(logger), logger)
        {
            InitializeComponent();
            ShowPrevious = true;
            ShowFinish = false;
        }

        public SnapMirrorManagementModel Model { get; set; }

        public override string Title
        {
            get { return "Select IGroups"; }
        }


        /// <summary>
        /// On success the list is rebuilt, which drops earlier checks. If GetIGroups fails, the
        /// previous items remain and the error is shown and logged.
        /// </summary>
        public override void ActivateStep()
        {
            try
            {
                IList<InitiatorGroupInfo> iGroups = Model.RemoteController.IGroup.GetIGroups();
                var igList = iGroups.Select(ig => ig.InitiatorGroupName).ToArray();


                IGroupsList.Items.Clear();
                IGroupsList.Items.AddRange(igList);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "An error occured loading the current step:\r\n" + ex.Message, "An unexpected error occured", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                 Logger.Error("An error occured:\r\n {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Only checked entries count, not highlighted ones; with nothing checked,
        /// DestinationIgroups becomes an empty list.
        /// </summary>
        public override WizardStepControlBase MoveNext()
        {
            // Items were added as group names, so OfType<string> keeps every checked entry.
            Model.DestinationIgroups = IGroupsList.CheckedItems.OfType<string>().ToList();
            ((ProgressStep)NextStep).Model = this.Model;
            return NextStep;
        }

        /// <summary>
        /// Errors here are logged and rethrown rather than shown, so they propagate out of the
        /// event handler.
        /// </summary>
        private void IGroupsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Next requires at least one checked initiator group.
                EnableNext = (IGroupsList.CheckedItems.Count > 0);
                ButtonsUpdated();
            }
            catch (Exception ex)
            {
                 Logger.Error("An error occured:\r\n {0}", ex.ToString());
                throw;
            }

        }
    }
}
