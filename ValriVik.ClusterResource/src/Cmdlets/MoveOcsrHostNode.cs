/*
 * Moves a named host node to a named site in the loaded configuration, after checking that the
 * site exists and asking for confirmation. Unlike the controller move, only the site is looked up
 * first; the node name is passed to MoveNodeToSite unchecked. A missing site is reported as a
 * non-terminating ObjectNotFound error for that record.
 */
using System;
using System.Management.Automation;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.Cmdlets
{
    [Cmdlet("Move", "OcsrHostNode", SupportsShouldProcess = true, 
        ConfirmImpact = ConfirmImpact.Medium)]
    public class MoveOcsrHostNode : System.Management.Automation.Cmdlet
    {
        #region Unit test support

        internal static IConfigLoader _configLoader = new ClusterRegistryConfigLoader();

        #endregion
        #region Parameters

        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, Mandatory = true)]
        [Alias("Name")]
        public string HostNode {get; set;}
        [Parameter(Position = 1, Mandatory = true)]
        public string Site { get; set; }

        #endregion
        #region Cmdlet override

        protected override void ProcessRecord()
        {
            OcsrConfig config = _configLoader.LoadConfig();

            // The site check comes before ShouldProcess, so an unknown site is reported even under
            // -WhatIf.
            if (config.GetSite(Site) == null)
            {
                WriteError(new ErrorRecord(
                            new ItemNotFoundException("Site " + Site + " does not exist"),
                            "SiteNotFound",
                            ErrorCategory.ObjectNotFound,
                            Site));
                return;
            }

            // Returns false under -WhatIf or when the user declines, and then the configuration is
            // left unchanged.
            if (ShouldProcess(
                String.Format("Moving host {0} to site {1}.", HostNode, Site),
                String.Format("Are you sure you want to move host node {0} to site {1}.", HostNode, Site),
                "Move Host Node"))
            {
                config.MoveNodeToSite(HostNode, Site);
            }
        }

        #endregion
    }

}
