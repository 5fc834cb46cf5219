/*
 * Loads the cluster's stored configuration into the shared model, lists its storage controllers
 * and, once one is chosen, connects to it to list its volumes. Picking a volume records the source
 * as Model.LocalPath and enables Next. MoveNext passes the same model object on to the
 * SnapMirrorDestinationStep. Model must be assigned by the previous step before ActivateStep runs,
 * because ActivateStep and the handlers dereference it; a null model ends in the catch blocks as
 * an error dialog.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ValriVik.ClusterResource.Config;
using NetApp.Ontapi.Filer.Volume801;
using ValriVik.ClusterResource.SnapMirror;
using NetApp.Ontapi;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class ReplicationSourceStep : WizardStepControlBase
    {
        public ReplicationSourceStep(ILog logger)
            : base(new SnapMirrorDestinationStep(logger), logger)
        {
            InitializeComponent();
            ShowPrevious = true;
            EnableNext = false;
        }

        private StorageControllerFactory _controllerFactory = new StorageControllerFactory();

        public SnapMirrorManagementModel Model { get; set; }

        public override void ActivateStep()
        {
            try
            {
                // Config is reloaded on every activation and replaces Model.Config, so the
                // controller list reflects the registry at the time the step is shown.
                Model.Config = new ClusterRegistryConfigLoader().LoadConfig();

                string[] controllers = Model.Config.Controllers.Select(c => c.Name).ToArray();

                ControllerCombo.Items.Clear();
                ControllerCombo.Items.AddRange(controllers);
                // Volumes belong to a previously chosen controller, so they are cleared and the
                // combo and Next are disabled until a controller is picked again.
                VolumeCombo.Items.Clear();
                VolumeCombo.Enabled = false;
                EnableNext = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "An error occured loading the current step:\r\n" + ex.Message, "An unexpected error occured", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                 Logger.Error("An error occured:\r\n {0}", ex.ToString());
            }
        }

        public override string Title
        {
            get { return "Select Replication Source"; }
        }

        private void ControllerCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(ControllerCombo.Text))
                {
                    VolumeCombo.Enabled = false;
                    return;
                }

                // The volumes are cleared and disabled before connecting, so a failed connection
                // leaves nothing to select, and Next waits for a volume of this controller.
                VolumeCombo.Items.Clear();
                VolumeCombo.Enabled = false;
                EnableNext = false;
                ButtonsUpdated();
                // The controller is stored in the model before the volume query, so it stays
                // assigned even when that query fails below.
                Model.SourceController = _controllerFactory.CreateController(Model.Config.GetController(ControllerCombo.Text));

                IList<VolumeInfo> vols = null;
                try
                {
                     vols = Model.SourceController.Volume.GetVolumes();
                }
                catch (NetApp.Ontapi.NaConnectionException ex)
                {
                    MessageBox.Show(this, ex.Message + "\r\n\r\nPlease select another controller or correct the error and try again.", "Unable to Connect to Controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Only volume names are listed; the chosen volume is paired with the controller by
                // name in the volume handler.
                VolumeCombo.Items.AddRange(vols.Select(v => { return v.Name; }).ToArray());
                VolumeCombo.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "An error occured while connecting to the selected controller:\r\n" + ex.Message, "An unexpected error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                 Logger.Error("An error occured while connecting to the selected controller:\r\n {0}", ex.ToString());
            }
            
        }
        
        

        private void VolumeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(VolumeCombo.Text))
                {
                    EnableNext = false;
                }
                else
                {
                    // For example, controller "a" and volume "v" give Controller = "a", Volume =
                    // "v". SnapMirrorDestinationStep looks up the source site from this controller
                    // name.
                    Model.LocalPath = new StoragePath() { Controller = this.ControllerCombo.Text, Volume = VolumeCombo.Text };
                    EnableNext = true;
                }
                ButtonsUpdated();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "An error occured selecting the volume:\r\n" + ex.Message, "An unexpected error occured", MessageBoxButtons.OK, MessageBoxIcon.Error);
                 Logger.Error("An error occured:\r\n {0}", ex.ToString());
            }
          
        }

        /// <summary>
        /// Passes the same model instance on, so later steps add to what this step filled in.
        /// </summary>
        public override WizardStepControlBase MoveNext()
        {
            ((SnapMirrorDestinationStep)NextStep).Model = this.Model;
            return NextStep;
        }
            
    }
}
