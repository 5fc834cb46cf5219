/*
 * Represents a controller as an MMC result row showing its name, the fixed type "Controller" and
 * its site.
 */
using Microsoft.ManagementConsole;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class ControllerNode : ResultNode
    {
        /// <summary>
        /// Public and writable, so callers can change the pending action after construction.
        /// </summary>
        public ControllerNodeAction CurrentAction;

        public ControllerNode(string name, string site)
        {
            this.DisplayName = name;
            this.SubItemDisplayNames.Add("Controller");
            this.SubItemDisplayNames.Add(site);
            this.CurrentAction = ControllerNodeAction.None;
            this.ImageIndex = 3;
        }
    }
}
