/*
 * Intro page of the mirror wizard: it builds a ClusterGroupStep as its successor, hides Previous
 * and Finish, and enables Next right away.
 */
using System.Windows.Forms;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class BeforeYouBeginStep : WizardStepControlBase
    {
        public BeforeYouBeginStep(ILog logger)
            : base(new ClusterGroupStep(logger), logger)
        {
            InitializeComponent();
            ShowPrevious = false;
            EnableNext = true;
            ShowFinish = false;
        }

        public override string Title
        {
            get { return "Before You Begin"; }
        }
    }
}
