/*
 * A wizard step holding one schedule control. Next is enabled while the control's Value is
 * non-null, and ButtonsUpdated re-announces that on every schedule change. MoveNext copies the
 * chosen schedule into the shared Model and hands that same model to the igroup step, so Model
 * must be set before MoveNext runs.
 */
using System.Drawing;
using ValriVik.ClusterResource.SnapMirror;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public class SnapMirrorScheduleStep : WizardStepControlBase
    {
        private readonly SnapMirrorScheduleControl _schedule = new SnapMirrorScheduleControl { Location = new Point(15, 15) };

        /// <summary>
        /// Fifth step, leading to the igroup step. Next is enabled while the schedule is valid.
        /// </summary>
        public SnapMirrorScheduleStep(ILog logger)
            : base(new RecommendedIGroupsStep(logger), logger)
        {
            ShowPrevious = true;
            EnableNext = _schedule.Value != null;
            _schedule.ScheduleChanged += (sender, e) =>
            {
                EnableNext = _schedule.Value != null;
                ButtonsUpdated();
            };
            Controls.Add(_schedule);
        }

        public SnapMirrorManagementModel Model { get; set; }

        public override string Title
        {
            get { return "Select a SnapMirror Schedule"; }
        }

        public override WizardStepControlBase MoveNext()
        {
            Model.Schedule = _schedule.Value;
            ((RecommendedIGroupsStep)NextStep).Model = Model;
            return NextStep;
        }
    }
}
