/*
 * Creates a SnapMirror-protected cluster group from a PowerShell command. It validates the source,
 * destination and schedule, looks up both controllers in the configuration returned by
 * ClusterRegistryConfigLoader, fills a SnapMirrorManagementModel and hands it to
 * model.CreateMirror. That call runs on a worker thread while the pipeline thread waits on an
 * AutoResetEvent and turns queued progress events into WriteProgress and WriteVerbose output,
 * because PowerShell accepts Write calls only from the thread running ProcessRecord. The worker
 * records any exception and a completion flag, and the pipeline thread rethrows that exception
 * once the loop ends. With -Template the cmdlet emits an empty parameter object instead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.SnapMirror;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet(VerbsCommon.New, "OcsrSnapMirrorGroup", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium, DefaultParameterSetName = "Create")]
    public class NewOcsrSnapMirrorGroup : Cmdlet
    {
        /// <summary>
        /// Static, so every invocation of the cmdlet in the process shares one interpreter and one
        /// factory.
        /// </summary>
        private static SnapMirrorScheduleInterpreter _scheduleInterpreter = new SnapMirrorScheduleInterpreter();
        private static StorageControllerFactory _controllerFactory = new StorageControllerFactory();
        /// <summary>
        /// Holds progress events until the pipeline thread can write them; StartMirrorOperation
        /// replaces it with a fresh queue for each mirror operation.
        /// </summary>
        private ConcurrentQueue<SnapMirrorManagementModel.ProgressArgs> _progress = new ConcurrentQueue<SnapMirrorManagementModel.ProgressArgs>();
            
        /// <summary>
        /// Selects the GetTemplate parameter set, in which none of the Create parameters are bound.
        /// </summary>
        [Parameter(ParameterSetName = "GetTemplate", HelpMessage = "Output a template object for configuration parameters")]
        public SwitchParameter Template { get; set; }

        /// <summary>
        /// Accepts pipeline input, so ProcessRecord runs once per piped group and each run starts
        /// its own mirror operation.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "Create", HelpMessage = "The name of a cluster group that will contain the SnapMirror storage resources.")]
        public string ClusterGroup { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, ParameterSetName = "Create", HelpMessage = "Source SnapMirror Location (<controller>:<volume>).")]
        public string SourceLocation { get; set; }

        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, ParameterSetName = "Create", HelpMessage = "Destination SnapMirror Location (<controller>:<volume>).")]
        public string DestinationLocation { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, ParameterSetName = "Create", HelpMessage = "SnapMirror update schedule (<minutes> <hours> <days of week> <days of month> [kbps=<max transfer rate>])")]
        public string SnapMirrorSchedule { get; set; }

        [Parameter(Mandatory = false, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, ParameterSetName = "Create", HelpMessage = "Igroups to map LUNs in the source volume, excluding already mapped igroups.")]
        public string[] SourceIGroups { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, ParameterSetName = "Create", HelpMessage = "Igroups to map LUNs in the destination volume")]
        public string[] DestinationIGroups { get; set; }

        [Parameter(Mandatory = true, ValueFromPipeline = false, ValueFromPipelineByPropertyName = true, ParameterSetName = "Create", HelpMessage = "Parent aggregate for the destination volume")]
        public string DestinationAggregate { get; set; }

        protected override void ProcessRecord()
        {
            if (Template)
            {
                // Each property of the template matches a Create-set parameter name, so a
                // filled-in copy can be piped back and bound by property name.
                WriteObject(new NewOcsrSnapMirrorGroupParameters());
                return;
            }

            // Validate arguments
            var validator = new SnapMirrorValidator();
            // A null schedule is validated as "- - - -", the same empty schedule that is written
            // to the model below.
            IList<string> errors = validator.Validate(this.SourceLocation, this.DestinationLocation, this.SnapMirrorSchedule ?? "- - - -", true);
            if (errors != null && errors.Count > 0)
            {
                // All validation messages are reported together, one per tab-indented line, as a
                // terminating error before any configuration is read.
                throw new InvalidOperationException("Please correct the following errors :" + System.Environment.NewLine + "\t"
                                                    + string.Join(System.Environment.NewLine + "\t", errors.ToArray()));
            }


            SnapMirrorManagementModel model = new SnapMirrorManagementModel
                {
                    ClusterGroup = this.ClusterGroup,
                    Config = new ClusterRegistryConfigLoader().LoadConfig(),
                    LocalPath = new StoragePath(this.SourceLocation)
                };

            // The controller part of the source path must name a controller in the loaded
            // configuration; otherwise the command stops with the validator's not-defined message.
            Controller srcController = model.Config.GetController(model.LocalPath.Controller);
            if (srcController == null)
            {
                throw new InvalidOperationException(SnapMirrorValidator.ControllerNotDefined(model.LocalPath.Controller));
            }
            model.SourceController = _controllerFactory.CreateController(srcController);


            model.RemotePath = new StoragePath(this.DestinationLocation);

            // The destination controller is checked the same way, and the command stops before any
            // destination work if it is missing.
            Controller dstController = model.Config.GetController(model.RemotePath.Controller);
            if (dstController == null)
            {
                throw new InvalidOperationException(SnapMirrorValidator.ControllerNotDefined(model.RemotePath.Controller));
            }           
            model.RemoteController = _controllerFactory.CreateController(dstController);
            // A vFiler's volume is created by its parent controller, as in the mirror wizard.
            if (dstController.ControllerType == NetApp.Ontapi.ConnectionType.vFiler && !string.IsNullOrEmpty(dstController.VParent))
            {
                var parentController = model.Config.GetController(dstController.VParent);
                // If VParent names a controller that is not in the configuration, no error is
                // raised and RemoteParentController stays unset.
                if (parentController != null)
                {
                    model.RemoteParentController = _controllerFactory.CreateController(parentController);
                }
            }

            // Null and empty input both produce the empty "- - - -" schedule.
            if (!string.IsNullOrEmpty(this.SnapMirrorSchedule))
            {
                model.Schedule = _scheduleInterpreter.FromString(this.SnapMirrorSchedule);
            }
            else
            {
                // Writing an empty schedule
                model.Schedule = _scheduleInterpreter.FromString("- - - -");
            }

            model.DestinationIgroups = DestinationIGroups;
            // Source igroups are optional; when none are given, the model receives an empty array
            // rather than null.
            model.SourceIgroups = SourceIGroups ?? new string[0];
            // Under -WhatIf, or when the prompt is declined, no mirror operation starts, although
            // both controller objects have already been created.
            if (ShouldProcess(string.Format("Configuring group {0} with SnapMirror relationship from {1} to {2}.", model.ClusterGroup, model.LocalPath, model.RemotePath),
                               string.Format("Are you sure you want to configure group {0} with SnapMirror relationship from {1} to {2}?", model.ClusterGroup, model.LocalPath, model.RemotePath),
                               "Creating SnapMirror Group"))
            {
                // CreateMirror() is long-running, so we must start a thread and block in this one
                StartMirrorOperation(model);
            }
        }

        #region resource creation via threading

        /// <summary>
        /// These three fields are shared between the pipeline thread and the worker, and
        /// StartMirrorOperation reinitialises them for each run.
        /// </summary>
        private AutoResetEvent _reset;
        private bool _completed;
        private Exception _exception;

        private void StartMirrorOperation(SnapMirrorManagementModel model)
        {
            _reset = new AutoResetEvent(false);
            // The handler is subscribed before the worker starts, so no early progress event is
            // missed.
            model.ProgressChanged += ProgressChanged;
            _completed = false;
            _exception = null;
            _progress = new ConcurrentQueue<SnapMirrorManagementModel.ProgressArgs>();
            var workerThread = new Thread(() => CreateMirror(model));
            workerThread.Start();
            // An AutoResetEvent collapses several Set calls into one wake-up, so each wake drains
            // the whole queue. The worker's final Set comes after _completed is true, so the last
            // pass empties the queue before the loop exits. For example, three queued events
            // followed by completion give one or more wakes, three progress records, and then the
            // exit.
            while (!_completed)
            {
                _reset.WaitOne();
                while (_progress.TryDequeue(out var args))
                {
                    WriteProgress(GetProgress(args));
                }
            }
            // The worker's exception is rethrown here on the pipeline thread, wrapped so that
            // PowerShell reports a terminating error that carries the original as its inner
            // exception.
            if (this._exception != null)
            {
                throw new ApplicationException("New mirror operation failed", _exception);
            }
        }

        /// <summary>
        /// Uses activity id 1 for every record so successive messages update one progress bar, and
        /// copies the message to the verbose stream; the ProgressRecord setter throws if Percentage
        /// falls outside -1 to 100.
        /// </summary>
        private ProgressRecord GetProgress(SnapMirrorManagementModel.ProgressArgs progressArgs)
        {
            var record = new ProgressRecord(1, "Creating Mirror Group", progressArgs.Message);
            record.PercentComplete = progressArgs.Percentage;
            WriteVerbose(progressArgs.Message);
            return record;
        }

        /// <summary>
        /// Event handler that may run on the worker thread, so it only queues the event and wakes
        /// the waiting loop instead of writing output itself.
        /// </summary>
        private void ProgressChanged(SnapMirrorManagementModel.ProgressArgs args)
        {
            _progress.Enqueue(args);
            _reset.Set();
        }


        /// <summary>
        /// Worker-thread body. It catches every exception so none escapes the thread, and it sets
        /// _exception before _completed, so the waiting loop sees the failure once it sees
        /// completion.
        /// </summary>
        private void CreateMirror(SnapMirrorManagementModel model)
        {
            try
            {
                model.CreateMirror(this.DestinationAggregate);
            }
            catch (Exception e)
            {
                _exception = e;
            }
            _completed = true;
            _reset.Set();
        }
        #endregion
    }

    /// <summary>
    /// Template object emitted for -Template, with every property left null.
    /// </summary>
    public class NewOcsrSnapMirrorGroupParameters
    {
        public string ClusterGroup { get; set; }
        public string SourceLocation { get; set; }
        public string DestinationLocation { get; set; }
        public string SnapMirrorSchedule { get; set; }
        public string[] DestinationIGroups { get; set; }
        public string DestinationAggregate { get; set; }
    }
}
