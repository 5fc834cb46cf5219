namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    using System.CodeDom.Compiler;
    using System.Configuration.Install;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    using Microsoft.ManagementConsole;

    /// <summary>
    /// A class that implements the installation process 
    /// for <see cref="SiteRecoveryManagerSnapIn"/>.
    /// </summary>
    [RunInstaller(true)]
    public class OcsrSnapInInstaller : SnapInInstaller
    {
        
        /// <summary>
        /// RunInstaller marks this class for installer tools, which register the snap-in through
        /// the SnapInInstaller base; no setup of its own is needed.
        /// </summary>
        public OcsrSnapInInstaller()
        {
        }
    }
}
