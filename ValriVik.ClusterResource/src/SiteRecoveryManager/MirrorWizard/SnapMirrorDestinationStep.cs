/*
 * Chooses where the source volume is mirrored: a controller from any configured site other than
 * the source's, a name for the new volume, and an aggregate on that controller. Selecting a
 * controller connects to it, stores it as Model.RemoteController and lists its aggregates. Next
 * requires both a name and an aggregate. MoveNext writes Model.RemotePath and
 * Model.RemoteAggregate, adds a parent controller for vFiler destinations, and passes the model to
 * SnapMirrorScheduleStep.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.SnapMirror;
using NetApp.Ontapi.Filer.Aggr73;
using NetApp.Ontapi;


namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class SnapMirrorDestinationStep : WizardStepControlBase
    {
        public SnapMirrorDestinationStep(ILog logger)
            : base(new SnapMirrorScheduleStep(logger), logger)
        {
            InitializeComponent();
			
            ShowPrevious = true;
            ShowFinish = false;
            EnableNext = false;
        }

        private StorageControllerFactory _controllerFactory = new StorageControllerFactory();

        public SnapMirrorManagementModel Model { get; set; }

        public override string Title
        {
            get { return "Select a SnapMirror Destination"; }
        }

        public override void ActivateStep()
        {
            try
            {
                ControllerCombo.Items.Clear();
                NewVolumeNameBox.Clear();
                AggrCombo.Items.Clear();
                EnableNext = false;

                // The source site comes from the controller chosen in ReplicationSourceStep. For
                // example, with sites A (source) and B, only B's controllers are offered.
                Site localSite = Model.Config.GetSiteForController(Model.LocalPath.Controller);

                foreach (var site in Model.Config.Sites)
                {
                    if (site != localSite)
                    {
                        // The combo holds the controller entries themselves; later lookups use
                        // ControllerCombo.Text, the text the combo displays for the chosen entry.
                        ControllerCombo.Items.AddRange(site.Controllers.ToArray());
                    }
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(this, "An error occured loading the current step:\r\n" + ex.Message, "An unexpected error occured", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                 Logger.Error("An error occured:\r\n {0}", ex.ToString());
            }
               
        }



        public override WizardStepControlBase MoveNext()
        {

            // The volume name is whatever was typed, which starts out as the source volume name
            // once a controller is chosen.
            Model.RemotePath = new StoragePath() { Controller = ControllerCombo.Text, Volume = NewVolumeNameBox.Text };

            Model.RemoteAggregate = AggrCombo.Text;

            Controller destController = Model.Config.GetController(ControllerCombo.Text);

            // For a vFiler destination that names a parent, a separate connection to the parent is
            // built into Model.RemoteParentController. If the parent is not in the configuration,
            // or the destination is not a vFiler, that property is left as it was.
            if (destController.ControllerType == ConnectionType.vFiler && !string.IsNullOrEmpty(destController.VParent))
            {
                var parentController = Model.Config.GetController(destController.VParent);
                if (parentController != null)
                {
                    Model.RemoteParentController = _controllerFactory.CreateController(parentController);
                }
            }

            ((SnapMirrorScheduleStep)NextStep).Model = this.Model;
            return NextStep;
        }
        

        private void ControllerCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Aggregates are cleared first, so an empty choice or a failed connection leaves
                // none from the previous controller.
                AggrCombo.Items.Clear();
                if (string.IsNullOrEmpty(ControllerCombo.Text))
                {
                    return;
                }

                Controller controllerConf = Model.Config.GetController(ControllerCombo.Text);
                Model.RemoteController = _controllerFactory.CreateController(controllerConf);
                
                IList<AggrInfo> aggregates = null;
                try
                {
                    // Both listings run inside this try, so a connection failure on either one
                    // reaches the dialog below.
                    Model.RemoteController.Volume.GetVolumes();
                    aggregates = Model.RemoteController.Aggregate.GetAggregates();
                }
                catch (NetApp.Ontapi.NaConnectionException ex)
                {
                    MessageBox.Show(this, ex.Message + "\r\n\r\nPlease select another controller or correct the error and try again.", 
                        "Unable to Connect to Controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                var aggrs = aggregates.Select(a => { return a.Name; }).ToArray();
                // Suggests the source volume name; for example, source "v" proposes "v".
                // Aggregates are added afterwards with none selected, so if the name changes here,
                // its TextChanged handler sees no aggregate and disables Next.
                NewVolumeNameBox.Text = Model.LocalPath.Volume;
                AggrCombo.Items.AddRange(aggrs);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "An error occured while connecting to the selected controller:\r\n" + ex.Message, "An unexpected error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                 Logger.Error("An error occured while connecting to the selected controller:\r\n {0}", ex.ToString());
            }
        }
    


        /// <summary>
        /// For example, the name "v" with no aggregate keeps Next disabled.
        /// </summary>
        private void NewVolumeNameBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                EnableNext = !string.IsNullOrEmpty(NewVolumeNameBox.Text) &&
                !string.IsNullOrEmpty(AggrCombo.Text);

                ButtonsUpdated();
            }
            catch (Exception ex)
            {
                 Logger.Error("An error occured:\r\n {0}", ex.ToString());
                throw;
            }
            
        }

        /// <summary>
        /// The rule is checked here too because either input may be filled in last. Errors are
        /// logged and rethrown out of the handler.
        /// </summary>
        private void AggrCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                EnableNext = !string.IsNullOrEmpty(NewVolumeNameBox.Text) &&
                !string.IsNullOrEmpty(AggrCombo.Text);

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
