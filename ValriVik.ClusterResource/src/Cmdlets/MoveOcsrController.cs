/*
 * Moves a named controller to a named site in the loaded configuration, after checking that both
 * exist and asking for confirmation. A missing controller or site is reported as a non-terminating
 * ObjectNotFound error, and that pipeline record then stops. The move happens only when
 * ShouldProcess approves it, so -WhatIf and -Confirm take effect.
 */
using System;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Move", "OcsrController", SupportsShouldProcess = true, 
        ConfirmImpact = ConfirmImpact.Medium)]
    public class MoveOcsrController : System.Management.Automation.Cmdlet
    {
        #region Unit test support

        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        #endregion
        #region Parameters

        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, Mandatory = true)]
        [Alias("Name")]
        public string Controller {get; set;}
        [Parameter(Position = 1, Mandatory = true)]
        public string Site { get; set; }

        #endregion 
        #region Cmdlet override

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();

            // Both existence checks run before ShouldProcess, so a missing controller or site is
            // reported without a WhatIf message or a confirmation prompt.
            if (config.GetController(Controller) == null)
            {
                WriteError(new ErrorRecord(
                            new ItemNotFoundException("Controller " + Controller + " does not exist"),
                            "ControllerNotFound",
                            ErrorCategory.ObjectNotFound,
                            Controller));
                // WriteError is non-terminating, so returning here skips only this record; later
                // pipeline input is still processed.
                return;
            }

            if (config.GetSite(Site) == null)
            {
                WriteError(new ErrorRecord(
                            new ItemNotFoundException("Site " + Site + " does not exist"),
                            "SiteNotFound",
                            ErrorCategory.ObjectNotFound,
                            Site));
                return;
            }

            // The arguments are the WhatIf description, the confirmation question and the prompt
            // caption. The call returns false under -WhatIf or when the user declines, and then
            // nothing changes.
            if (ShouldProcess(
                String.Format("Moving controller {0} to site {1}.", Controller, Site),
                String.Format("Are you sure you want to move controller {0} to site {1}.", Controller, Site),
                "Move Controller"))
            {
                config.MoveControllerToSite(Controller, Site);
            }
        }

        #endregion
    }

}
