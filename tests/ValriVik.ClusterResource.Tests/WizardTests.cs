/*
 * Opens the Mirror Wizard of the Mirror Resources view through ConsoleHost and drives it as a user
 * would. It sets combo and list indexes, types into text boxes, clicks buttons and simulates mouse
 * downs on igroup check boxes. ShowDialogHandler swaps the modal dialog for a shown form that a
 * test delegate drives, then reports Cancel. Controls are looked up by name, most within the
 * current step's panel only. After the wizard closes, the tests check the view's result rows, the
 * cluster resource's Schedule property and the mirror and LUN mapping on filer-b.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using ValriVik.ClusterResource.SiteRecoveryManager;
using ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard;
using ValriVik.HostUtilities.ClusApi;
using Xunit;
using View = Microsoft.ManagementConsole.View;

namespace ValriVik.ClusterResource.Tests
{
    /// <summary>
    /// The Mirror Resources view's Mirror Wizard, opened as the console opens it and driven through its controls.
    /// </summary>
    public class WizardTests : IDisposable
    {
        /// <summary>
        /// This machine's name is expected as the first node under the source igroup.
        /// </summary>
        private static readonly string Host = System.Environment.MachineName;

        public void Dispose()
        {
            // ShowDialogHandler is static, so it is cleared after each test to keep a later test
            // from driving a stale delegate.
            ConsoleHost.ShowDialogHandler = null;
        }

        [Fact]
        public void WizardMirrorsAGroupAndTheViewListsItsResource()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                View view = RunWizard(wizard =>
                {
                    // A destination that mirrors another source fails; Previous leads back to choose another.
                    ToIGroups(wizard, "appvol", "smvol_mirror");
                    IGroupNode siteA = Igroup(wizard, "SourceIGroupTree"), siteB = Igroup(wizard, "DestinationIGroupTree");
                    Assert.True(siteA.Locked && siteA.Checked);
                    Assert.Equal(new[] { Host, "node-b" }, new[] { siteA.Nodes[0].Text, siteB.Nodes[0].Text });
                    // Clicking the locked source igroup leaves it checked, and clicking a child
                    // node checks nothing. Each click on the destination igroup toggles it and
                    // Next with it, so after three clicks it ends checked.
                    Click(siteA);
                    Click(siteB.Nodes[0]);
                    Assert.True(siteA.Checked);
                    Assert.False(siteB.Nodes[0].Checked || Button(wizard, "NextButton").Enabled);
                    Click(siteB);
                    Assert.True(Button(wizard, "NextButton").Enabled);
                    Click(siteB);
                    Assert.False(Button(wizard, "NextButton").Enabled);
                    Click(siteB);
                    Assert.Equal("Process Failed (see below for details)", Finish(wizard));
                    Assert.Contains("already mirrored to another source", Field(wizard, "StatusBox").Text);
                    Assert.True(Button(wizard, "PreviousButton").Visible);

                    // From the progress step, three steps back (igroups, schedule) reach the
                    // destination step, where a fresh volume name is entered.
                    for (int i = 0; i < 3; i++)
                    {
                        Button(wizard, "PreviousButton").PerformClick();
                    }
                    Destination(wizard, "appvol_mirror");
                    // The schedule step keeps Hourly from the first pass, which the resource later
                    // stores as "0 * * *".
                    Next(wizard);
                    Click(Igroup(wizard, "DestinationIGroupTree"));
                    Assert.Equal("Process Successfully Completed", Finish(wizard));
                    // After success the Cancel button turns into Finish; the ampersand marks its
                    // access key.
                    Assert.Equal("&Finish", Button(wizard, "CancelBtn").Text);
                });

                // Each result row is flattened into its display name followed by its sub-item
                // texts, joined by spaces.
                Assert.Contains("SnapMirror Resource 2 SnapMirror Resource ClusterResourceOnline App Group " + Host,
                    ((MmcListView)view).ResultNodes.Select(r => string.Join(" ", new[] { r.DisplayName }.Concat(r.SubItemDisplayNames))));
                Assert.Contains(Cluster.Open().GetResource("SnapMirror Resource 2").GetPrivateProperties(), p => p.Name == "Schedule" && (string)p.Value == "0 * * *");
                // Querying filer-b directly confirms that the wizard's work reached the
                // controller, not just the view.
                StorageController filerB = Controllers.Connect("127.0.0.3");
                Assert.Equal("snapmirrored", filerB.SnapMirror.GetStatusForDestination("filer-b:appvol_mirror").State);
                Assert.Equal("site_b", filerB.Lun.GetMappedIgroups("/vol/appvol_mirror/lun0").Single().InitiatorGroupName);
            }
        }

        [Fact]
        public void IgroupsHoldingANodeOfTheOtherSiteAreDisabledAndEveryNodeMustBeCovered()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                // Moving this machine to site B turns the site_a igroup, which holds it, into a
                // cross-site group.
                Controllers.Configure().MoveNodeToSite(Host, "B");
                RunWizard(wizard =>
                {
                    // vol0 has no mapped LUN, so nothing is locked; site_a holds this machine, now at site B.
                    ToIGroups(wizard, "vol0", "vol0_mirror");
                    IGroupNode siteA = Igroup(wizard, "SourceIGroupTree"), siteB = Igroup(wizard, "DestinationIGroupTree");
                    Assert.True(siteA.CrossSite && !siteA.Enabled && !siteA.Locked);
                    // The disabled source igroup ignores the click, and checking the destination
                    // igroup alone still leaves Next disabled.
                    Click(siteA);
                    Click(siteB);
                    Assert.False(siteA.Checked);
                    Assert.True(siteB.Checked);
                    Assert.False(Button(wizard, "NextButton").Enabled);
                });
            }
        }

        /// <summary>
        /// Shows the Mirror Resources view and its Mirror Wizard action; drive runs on the shown wizard.
        /// </summary>
        private static View RunWizard(Action<Form> drive)
        {
            var snapIn = new SiteRecoveryManagerSnapIn();
            View view = ConsoleHost.ShowView(snapIn.RootNode.Children.Single(n => n.DisplayName == "Mirror Resources"));
            // The console's modal dialog arrives here instead. A Windows Forms synchronization
            // context lets the wizard's background work post back to this thread. The form is
            // shown non-modally so that drive can act on it, and the handler always returns
            // Cancel.
            ConsoleHost.ShowDialogHandler = dialog =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                using (var wizard = Assert.IsType<WizardForm>(dialog))
                {
                    wizard.Show();
                    drive(wizard);
                }
                return DialogResult.Cancel;
            };
            // DoAction triggers the action whose dialog reaches the handler above, so drive has
            // finished before the view is returned.
            ConsoleHost.DoAction(view, view.ActionsPaneItems.Single(a => a.DisplayName == "Mirror Wizard"));
            return view;
        }

        /// <summary>
        /// App Group, filer-a:source to filer-b:destination in aggr0, hourly: on to the igroup step. A volume of
        /// filer-b is picked first: another controller takes Next back until one of its volumes is picked.
        /// </summary>
        private static void ToIGroups(Form wizard, string source, string destination)
        {
            Next(wizard);
            Select(wizard, "AppGroupBox", "App Group");
            Next(wizard);
            Select(wizard, "ControllerCombo", "filer-b");
            Select(wizard, "VolumeCombo", "vol0");
            Select(wizard, "ControllerCombo", "filer-a");
            // With filer-a now chosen, the earlier vol0 pick of filer-b no longer counts, so Next
            // stays disabled.
            Assert.False(Button(wizard, "NextButton").Enabled);
            Select(wizard, "VolumeCombo", source);
            Next(wizard);
            Destination(wizard, destination);
            Select(wizard, "ScheduleChooser", "Hourly");
            Next(wizard);
        }

        private static void Destination(Form wizard, string volume)
        {
            Select(wizard, "ControllerCombo", "filer-b");
            Field(wizard, "NewVolumeNameBox").Text = volume;
            Select(wizard, "AggrCombo", "aggr0");
            Next(wizard);
        }

        private static void Next(Form wizard)
        {
            Assert.True(Button(wizard, "NextButton").Enabled);
            Button(wizard, "NextButton").PerformClick();
        }

        /// <summary>
        /// Next on the igroup step, then waits for the progress step's outcome.
        /// </summary>
        private static string Finish(Form wizard)
        {
            Next(wizard);
            Control status = Field(wizard, "StatusLabel");
            // The loop polls every 20 ms for up to 60 seconds and pumps messages so that posted
            // work can update the label. On timeout it returns the unfinished text, which makes
            // the caller's equality check fail.
            for (DateTime end = DateTime.Now.AddSeconds(60); !status.Text.StartsWith("Process") && DateTime.Now < end; Thread.Sleep(20))
            {
                Application.DoEvents();
            }
            return status.Text;
        }

        private static Button Button(Form wizard, string name)
        {
            // Searches every nested control; Single fails when the name is missing or repeated.
            return (Button)wizard.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// A control of the current step.
        /// </summary>
        private static Control Field(Form wizard, string name)
        {
            // Steps reuse names such as ControllerCombo, so the search stays inside
            // StepControlPanel to get the current step's control.
            return wizard.Controls.Find("StepControlPanel", true).Single().Controls.Find(name, true).Single();
        }

        private static void Select(Form wizard, string name, string text)
        {
            Control list = Field(wizard, name);
            // ListBox and ComboBox keep separate Items collections, so both are read through
            // IList. A missing text gives index -1, which clears the selection instead of
            // throwing.
            System.Collections.IList items = list is ListBox box ? box.Items : (System.Collections.IList)((ComboBox)list).Items;
            ((ListControl)list).SelectedIndex = items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf(text);
        }

        private static IGroupNode Igroup(Form wizard, string tree)
        {
            // Single also asserts that each tree holds exactly one root igroup.
            return (IGroupNode)((TreeView)Field(wizard, tree)).Nodes.Cast<TreeNode>().Single();
        }

        /// <summary>
        /// A left click on the node's check box.
        /// </summary>
        private static void Click(TreeNode node)
        {
            // OnMouseDown is protected, so it is called by reflection. The point lies 10 pixels
            // left of the node's label and 2 below its top, which falls on the check box.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(node.TreeView,
                new object[] { new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.Left - 10, node.Bounds.Top + 2, 0) });
        }
    }
}
