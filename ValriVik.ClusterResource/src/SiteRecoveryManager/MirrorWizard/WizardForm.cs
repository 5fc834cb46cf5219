/*
 * Runs a chain of step controls as a wizard. The current step is shown in the center panel, and
 * the left panel lists completed, current and upcoming step titles. Each step reports its own
 * button state and the titles of the steps after it. While a step is displayed, the form listens
 * to its two update events, and it unsubscribes before switching steps. Completed steps form a
 * stack, so Previous returns to the most recent one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public partial class WizardForm : Form
    {
        private WizardStepControlBase _currentStep;
        /// <summary>
        /// Stack of steps passed through: Next pushes the current step, and Previous pops the last
        /// entry.
        /// </summary>
        private IList<WizardStepControlBase> _completedSteps = new List<WizardStepControlBase>();

        public WizardForm(WizardStepControlBase stepControl)
        {
            InitializeComponent();
            // The first step is only displayed when the form loads, not here.
            _currentStep = stepControl;
        }

        private void WizardForm_Load(object sender, EventArgs e)
        {
            DisplayStep();
        }

        private void DisplayStep()
        {
            StepControlPanel.Controls.Clear();
            StepControlPanel.Controls.Add(_currentStep);

            _currentStep.Dock = DockStyle.Fill;
            // The step is activated before the buttons, title and sequence are refreshed, so they
            // read its state after activation.
            _currentStep.ActivateStep();

            UpdateButtons();

            StepTitleLabel.Text = _currentStep.Title;
            UpdateSequencePanel();

            // These handlers are detached in both click handlers before switching, and a step
            // shown again gets them back here.
            _currentStep.UpdateButtonsHandler += UpdateButtons;
            _currentStep.UpdateStepsHandler += UpdateSequencePanel;
        }

        private void UpdateButtons()
        {
            PreviousButton.Visible = _currentStep.ShowPrevious;
            NextButton.Visible = _currentStep.ShowNext;
            NextButton.Enabled = _currentStep.EnableNext;

            // Finish only relabels the button; it keeps the Cancel dialog result set in the
            // designer.
            if (_currentStep.ShowFinish)
            {
                CancelBtn.Text = "&Finish";
            }
            else
            {
                CancelBtn.Text = "Cancel";
                AcceptButton = null;
                CancelButton = CancelBtn;
            }
        }

        public void UpdateSequencePanel()
        {
            SequencePanel.Controls.Clear();
            foreach (WizardStepControlBase step in _completedSteps)
            {
                SequencePanel.Controls.Add(CloneLabel(CompletedStepLabelTemplate, step.Title));
            }
            CurrentStepLabelTemplate.Text = _currentStep.Title;
            // The template label itself is added for the current step, not a clone, so it keeps
            // its highlight colors.
            SequencePanel.Controls.Add(CurrentStepLabelTemplate);

            foreach (string step in _currentStep.NextSteps)
            {
                SequencePanel.Controls.Add(CloneLabel(NotStartedStepLabel, step));
            }
        }

        private Label CloneLabel(Label template, string text)
        {
            // The copy takes font, size and colors but not the template's margin, anchor or text
            // alignment.
            return new Label
            {
                Text = text,
                Font = template.Font,
                Size = template.Size,
                BackColor = template.BackColor,
                ForeColor = template.ForeColor
            };
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            WizardStepControlBase nextStep = _currentStep.MoveNext();
            // The step is pushed even when it is the last, so after finishing the list holds every
            // step.
            _completedSteps.Add(_currentStep);
            if (nextStep == null)
            {
                // A null next step ends the wizard by hiding the form rather than closing it.
                Hide();
                return;
            }

            _currentStep.UpdateStepsHandler -= UpdateSequencePanel;
            _currentStep.UpdateButtonsHandler -= UpdateButtons;
            _currentStep = nextStep;
            DisplayStep();
        }

        private void PreviousButton_Click(object sender, EventArgs e)
        {
            WizardStepControlBase previousStep = _completedSteps.LastOrDefault();
            if (previousStep == null)
            {
                Hide();
                return;
            }
            
            _currentStep.UpdateStepsHandler -= UpdateSequencePanel;
            _currentStep.UpdateButtonsHandler -= UpdateButtons;
            _currentStep = previousStep;
            // Removing the step now shown keeps the list equal to the steps before it.
            _completedSteps.RemoveAt(_completedSteps.Count - 1);
            DisplayStep();
        }
    }
}
