/*
 * Base for wizard steps that form a singly linked chain through NextStep: MoveNext returns the
 * following step, ShowNext is true while one exists, and NextSteps walks the rest of the chain to
 * collect their titles. Subclasses override ActivateStep, Cancel and Title, set the protected
 * button flags, and call ButtonsUpdated or StepsUpdated to invoke the handlers attached through
 * the two events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard
{
    public class WizardStepControlBase : UserControl
    {
        /// <summary>
        /// Both backing delegates start as no-ops, so ButtonsUpdated and StepsUpdated can invoke
        /// them without a null check; handlers added later are combined with the no-op.
        /// </summary>
        private Action _updateButtonsEvent = new Action(() => { });
        private Action _updateStepsEvent = new Action(() => { });
        
        public WizardStepControlBase() : base()
        {            
            // Defaults are no Previous or Finish button and Next enabled; the two-argument
            // constructor chains here, so it gets the same defaults.
            this.ShowPrevious = false;
            this.ShowFinish = false;
            this.EnableNext = true;
        }

        public WizardStepControlBase(WizardStepControlBase next, ILog logger) : this()
        {
            this.NextStep = next;
            this.Logger = logger;
        }

        public virtual void ActivateStep() { }

        public virtual WizardStepControlBase MoveNext()
        {
            return this.NextStep;
        }

        public virtual void Cancel() { }

        public virtual string Title
        {
            get { return ""; }
        }

        /// <summary>
        /// Recursive: for a chain A, B, C this returns the titles of B and C on A, and an empty
        /// list on C. The chain must not loop back on itself, or the recursion never ends.
        /// </summary>
        public IList<string> NextSteps
        {
            get
            {
                var steps = new List<string>();

                if (this.NextStep == null)
                {
                    return steps;
                }

                steps.Add(this.NextStep.Title);
                steps.AddRange(this.NextStep.NextSteps);
                return steps;
            }
        }

        public virtual bool ShowPrevious
        {
            get;
            protected set;
        }

        public virtual bool ShowNext
        {
            get { return (this.NextStep != null); }
        }

        public virtual bool ShowFinish
        {
            get;
            protected set;
        }

        public virtual bool EnableNext
        {
            get;
            protected set;
        }

        private Action UpdateButtonsEvent { get { return _updateButtonsEvent; } }
        private Action UpdateStepsEvent { get { return _updateStepsEvent; } }

        public event System.Action UpdateButtonsHandler
        {
            // Lock-free add: combine with the current list and swap it in with CompareExchange
            // only if the field still holds what was read. If another thread changed it,
            // CompareExchange returns the newer value, which becomes the next comparand, and the
            // loop retries.
            add
            {
                System.Action handler = UpdateButtonsEvent;
                System.Action newEventHandler = null;
                System.Action comparandEventHandler;
                do
                {
                    comparandEventHandler = handler;
                    newEventHandler = (System.Action)System.Delegate.Combine(comparandEventHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _updateButtonsEvent, newEventHandler, comparandEventHandler);
                }
                while ((object)handler != (object)comparandEventHandler);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler that
            // is not attached leaves the list unchanged.
            remove
            {
                System.Action handler = UpdateButtonsEvent;
                System.Action newEventHandler = null;
                System.Action comparandEventHandler;
                do
                {
                    comparandEventHandler = handler;
                    newEventHandler = (System.Action)System.Delegate.Remove(comparandEventHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _updateButtonsEvent, newEventHandler, comparandEventHandler);
                }
                while ((object)handler != (object)comparandEventHandler);
            }
        }

        public event System.Action UpdateStepsHandler
        {
            // Same lock-free pattern as UpdateButtonsHandler, applied to the steps delegate.
            add
            {
                System.Action handler = UpdateStepsEvent;
                System.Action newEventHandler = null;
                System.Action comparandEventHandler;
                do
                {
                    comparandEventHandler = handler;
                    newEventHandler = (System.Action)System.Delegate.Combine(comparandEventHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _updateStepsEvent, newEventHandler, comparandEventHandler);
                }
                while ((object)handler != (object)comparandEventHandler);
            }
            remove
            {
                System.Action handler = UpdateStepsEvent;
                System.Action newEventHandler = null;
                System.Action comparandEventHandler;
                do
                {
                    comparandEventHandler = handler;
                    newEventHandler = (System.Action)System.Delegate.Remove(comparandEventHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _updateStepsEvent, newEventHandler, comparandEventHandler);
                }
                while ((object)handler != (object)comparandEventHandler);
            }
        }

        protected void ButtonsUpdated()
        {
            this.UpdateButtonsEvent();
        }

        protected void StepsUpdated()
        {
            this.UpdateStepsEvent();
        }

        /// <summary>
        /// Null marks the last step, which hides Next and ends NextSteps.
        /// </summary>
        protected WizardStepControlBase NextStep
        {
            get;
            set;
        }

        public ILog Logger
        {
            get;
            set;
        }
    }
}
