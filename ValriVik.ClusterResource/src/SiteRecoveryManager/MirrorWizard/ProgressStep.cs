/*
 * Runs mirror creation on a background worker and shows its live progress and outcome in a status
 * box, label and progress bar. ActivateStep subscribes to the model's ProgressChanged event and
 * starts the worker, whose thread calls CreateMirror. Each model progress event is relayed through
 * the worker's ReportProgress, so the UI handlers run on the UI thread rather than the worker
 * thread. The completion handler sets the final state and chooses which wizard buttons to offer.
 * Model must be set before activation.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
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

using ValriVik.ClusterResource.SnapMirror;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class ProgressStep : WizardStepControlBase
    {
        public SnapMirrorManagementModel Model { get; set; }

        public ProgressStep(ILog logger)
            :base(null, logger)
        {
            InitializeComponent();
            this.ShowPrevious = false;
            this.ShowFinish = false;
        }
        
        public override string Title
        {
            get { return "Setup Progress"; }
        }

        public override void ActivateStep()
        {
            try
            {
                ShowPrevious = false;
                ShowFinish = false;

                ButtonsUpdated();

                StatusBox.Clear();

                StatusLabel.Text = "Not Started";
                StatusLabel.ForeColor = System.Drawing.Color.Black;

                // Removing before adding keeps a single subscription when the step is activated
                // again, so each message is not reported twice.
                Model.ProgressChanged -= ReportProgress;
                Model.ProgressChanged += ReportProgress;

                // RunWorkerAsync throws if the worker is still busy; that and any other failure
                // above is shown in a message box and logged, not propagated.
                ReplicationWorker.RunWorkerAsync();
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
        /// Called on the worker thread; ReportProgress carries the percentage and the whole args
        /// object to ReplicationWorker_ProgressChanged, which reads it back from UserState.
        /// </summary>
        private void ReportProgress(SnapMirrorManagementModel.ProgressArgs args)
        {
            ReplicationWorker.ReportProgress(args.Percentage, args);
        }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Runs on the worker thread, so it must not touch controls; an exception from CreateMirror
        /// arrives as e.Error in the completion handler.
        /// </summary>
        private void ReplicationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Model.CreateMirror(Model.RemoteAggregate);
        }

        private void ReplicationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {

                SnapMirrorManagementModel.ProgressArgs state = e.UserState as SnapMirrorManagementModel.ProgressArgs;
        
                // The text check makes the switch to bold "Running" happen once, on the first
                // report.
                if (StatusLabel.Text != "Running")
                {
                    StatusLabel.Text = "Running";
                    StatusLabel.ForeColor = System.Drawing.Color.Black;
                    StatusLabel.Font = new Font(StatusLabel.Font, FontStyle.Bold);
                }
                if (state != null)
                {
                    if (state.Repeat)
                    {
                        ReplaceStatusLine(state.Message);
                    }
                    else
                    {
                        WriteStatusLine(state.Message);
                    }
                }

                // The bar keeps its default 0 to 100 range, so a percentage outside it throws;
                // like any failure here it is logged and rethrown.
                this.progressBar1.Value = e.ProgressPercentage;
            }
            catch (Exception ex)
            {
                this.Logger.Error("An error occured:\r\n {0}", ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Picks one of three outcomes. Only a failure offers Previous and only success offers
        /// Finish, so after a cancel neither is shown.
        /// </summary>
        private void ReplicationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                progressBar1.Value = 100;

                if (e.Cancelled)
                {
                    StatusLabel.Text = "Process Cancelled";
                    StatusLabel.ForeColor = Color.Goldenrod;
                    WriteStatusLine("Process Cancelled");
                    Logger.Info("Replication wizard cancelled: " + StatusBox.Text);
                }
                else if (e.Error != null)
                {
                    StatusLabel.Text = "Process Failed (see below for details)";
                    StatusLabel.ForeColor = Color.Red;
                    ShowPrevious = true;

                    // These two exception types count as expected failures: only their message is
                    // shown and a warning logged. Any other error shows the full exception text
                    // and logs an error. Each log entry carries the whole status box text.
                    if (e.Error is NaErrnoException || e.Error is ApplicationException)
                    {
                        WriteStatusLine(e.Error.Message);
                        Logger.Warning("Replication wizard failed: " + StatusBox.Text);
                    }
                    else
                    {
                        WriteStatusLine(e.Error.ToString());
                        Logger.Error("Replication wizard failed: " + StatusBox.Text);
                    }
                }
                else
                {
                    StatusLabel.Text = "Process Successfully Completed";
                    StatusLabel.ForeColor = Color.Green;
                    WriteStatusLine("Process Successfully Completed!");
                    ShowFinish = true;

                    Logger.Info("Replication wizard OK: " + StatusBox.Text);
                }

                ButtonsUpdated();
            }
            catch (Exception ex)
            {
                Logger.Error("An error occured:\r\n {0}", ex.ToString());
                throw;
            }
        }

        private void WriteStatusLine(string text)
        {
            StatusBox.AppendText(text + "\r\n");

            // Moving the caret to the end before scrolling keeps the newest line in view.
            StatusBox.Select(StatusBox.Text.Length, 0);
            StatusBox.ScrollToCaret();
        }

        /// <summary>
        /// Every written line ends in a newline, so Lines ends with an empty entry and dropping the
        /// last two entries removes the last message. Example: lines a, b and an empty one; Take(1)
        /// leaves a, the appended newline restores the line break, and writing c gives a then c.
        /// With only one message (two entries) nothing is removed and the text is appended.
        /// </summary>
        private void ReplaceStatusLine(string text)
        {
            if (StatusBox.Lines.Length > 2)
            {
                StatusBox.Lines = StatusBox.Lines.Take(StatusBox.Lines.Length - 2).ToArray();
                StatusBox.AppendText("\r\n");
            }

            WriteStatusLine(text);
        }
    }
}
