/*
 * Builds a property page titled About. Its only control is a label showing the scope node's
 * display name, the Description from SiteRecoveryManagerSnapIn's SnapInSettings attribute, and the
 * version of the assembly that holds AboutPage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// The root node's page that names the snap-in and its version.
    /// </summary>
    public class AboutPage : PropertyPage
    {
        public AboutPage(OcsrScopeNode scopeNode)
        {
            var settings = (SnapInSettingsAttribute)Attribute.GetCustomAttribute(typeof(SiteRecoveryManagerSnapIn), typeof(SnapInSettingsAttribute));
            Title = "About";
            Control = new Label
            {
                Text = scopeNode.DisplayName + "\r\n" + settings.Description + "\r\n\r\nVersion " + typeof(AboutPage).Assembly.GetName().Version,
                Padding = new Padding(12),
                Size = new Size(342, 148)
            };
        }
    }
}
