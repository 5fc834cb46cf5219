/*
 * Drives SiteRecoveryManagerSnapIn through ConsoleHost: it shows scope nodes' views, runs their
 * actions, opens and applies property sheets, and deletes and pastes. Each outcome is checked
 * against the tree, the list rows and a freshly loaded configuration. ConsoleHost keeps static
 * handlers and events, so the constructor makes any dialog a test did not expect throw, and
 * Dispose clears the handler. xUnit builds a new instance per test, so every test starts with the
 * throwing handler. A test that expects a prompt swaps in its own handler, often Answer.
 * NewController captures the sheet a New Controller action opens through PropertySheetRequested.
 * Rows, Row, Scope, Names, Find and Field look things up by display text, so the assertions follow
 * what the console shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using NetApp.Ontapi;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.SiteRecoveryManager;
using ValriVik.ClusterResource.SiteRecoveryManager.MirrorWizard;
using Xunit;
using MmcAction = Microsoft.ManagementConsole.Action;
using View = Microsoft.ManagementConsole.View;

namespace ValriVik.ClusterResource.Tests
{
    /// <summary>
    /// The snap-in driven through the MMC stand-in as the console example drives it.
    /// </summary>
    public class SnapInTests : IDisposable
    {
        /// <summary>
        /// This machine's name: the configuration lists it as a cluster node, shown in site A's
        /// rows.
        /// </summary>
        private static readonly string Host = System.Environment.MachineName;

        public SnapInTests()
        {
            ConsoleHost.ShowDialogHandler = dialog => throw new InvalidOperationException("Unexpected dialog");
        }

        public void Dispose()
        {
            ConsoleHost.ShowDialogHandler = null;
        }

        [Fact]
        public void TreeAndViewsListTheConfiguration()
        {
            using (new ClusterState())
            {
                Controllers.Configure();
                var snapIn = new SiteRecoveryManagerSnapIn();
                Assert.Equal(new[] { "Mirror Resources", "A", "B" }, Names(snapIn));
                // A row is the display name followed by its sub-items, so "filer-a Controller A"
                // reads as name, kind and site.
                Assert.Equal(new[] { "filer-a Controller A", "filer-b Controller B", Host + " ClusterNode A", "node-b ClusterNode B" },
                    Rows(ConsoleHost.ShowView(snapIn.RootNode)));
                Assert.Equal(new[] { "filer-a Controller A", Host + " ClusterNode A" }, Rows(ConsoleHost.ShowView(Scope(snapIn, "A"))));

                View mirrors = ConsoleHost.ShowView(Scope(snapIn, "Mirror Resources"));
                // Mirror rows give name, type, state, group and owner node.
                Assert.Equal(new[] { "SnapMirror Resource 1 SnapMirror Resource ClusterResourceOffline SM Group " + Host }, Rows(mirrors));
                object wizard = null;
                // The wizard's dialog is captured and cancelled instead of tripping the throwing
                // handler.
                ConsoleHost.ShowDialogHandler = dialog => { wizard = dialog; return DialogResult.Cancel; };
                ConsoleHost.DoAction(mirrors, Find(mirrors.ActionsPaneItems, "Mirror Wizard"));
                Assert.IsType<WizardForm>(wizard);
            }
        }

        [Fact]
        public void WithoutAClusterTheRootSaysWhyUntilRefreshFindsOne()
        {
            using (var state = new ClusterState())
            {
                // The state file's text is kept so it can be written back once the snap-in has
                // seen no cluster.
                string cluster = File.ReadAllText(state.Path);
                File.Delete(state.Path);
                var snapIn = new SiteRecoveryManagerSnapIn();
                View view = ConsoleHost.ShowView(snapIn.RootNode);
                Assert.IsType<NotLoadedView>(view);
                Assert.Equal("Unable to load OCSR", ((MessageViewDescription)view.ViewDescription).Title);
                Assert.Empty(snapIn.RootNode.Children);

                File.WriteAllText(state.Path, cluster);
                Action<View> shown = v => view = v;
                // Refresh shows a new view through ViewShown. The handler is removed right after
                // so it cannot affect later steps.
                ConsoleHost.ViewShown += shown;
                ConsoleHost.Refresh(snapIn.RootNode);
                ConsoleHost.ViewShown -= shown;
                Assert.IsType<GlobalSiteListView>(view);
                // This state was never configured, so no sites exist and only Mirror Resources
                // appears.
                Assert.Equal(new[] { "Mirror Resources" }, Names(snapIn));
            }
        }

        [Fact]
        public void NewSiteAddsTheNamedSite()
        {
            using (new ClusterState())
            {
                var snapIn = new SiteRecoveryManagerSnapIn();
                // The name is trimmed, so " C " becomes site C.
                ConsoleHost.ShowDialogHandler = Answer(" C ");
                ConsoleHost.DoAction(snapIn.RootNode, Find(snapIn.RootNode.ActionsPaneItems, "New Site"));
                Assert.Equal(new[] { "Mirror Resources", "C" }, Names(snapIn));
                Assert.Equal("C", Config().Sites.Single().Name);
            }
        }

        [Fact]
        public void NewSiteCancelledOrTakenAddsNothing()
        {
            using (new ClusterState())
            {
                Config().CreateSite("A");
                var snapIn = new SiteRecoveryManagerSnapIn();
                MmcAction newSite = Find(snapIn.RootNode.ActionsPaneItems, "New Site");
                ConsoleHost.ShowDialogHandler = dialog => DialogResult.Cancel;
                ConsoleHost.DoAction(snapIn.RootNode, newSite);
                // Cancel adds nothing. Then "a" clashes with the existing A regardless of case,
                // and the ApplicationException comes out of DoAction.
                ConsoleHost.ShowDialogHandler = Answer("a");
                Assert.Throws<ApplicationException>(() => ConsoleHost.DoAction(snapIn.RootNode, newSite));
                Assert.Equal(new[] { "A" }, Config().Sites.Select(s => s.Name));
            }
        }

        [Fact]
        public void NewControllerOpensItsPageAndOkSavesIt()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                var snapIn = new SiteRecoveryManagerSnapIn();
                View view = ConsoleHost.ShowView(Scope(snapIn, "B"));
                PropertySheet sheet = NewController(view);
                // The action adds the controller to the configuration at once, under a placeholder
                // name in the view's site, before the sheet is confirmed.
                Assert.Equal("B", Config().GetSiteForController("New Controller 2").Name);

                PropertyPage page = sheet.Pages.Single();
                // Fields are found by the label before them. OK then renames the placeholder and
                // writes every field.
                Field(page, "Name:").Text = "vfiler-b1";
                Field(page, "Management address:").Text = "127.0.0.4";
                ((ComboBox)Field(page, "Protocol:")).SelectedItem = ManagementProtocol.HTTP;
                Field(page, "User:").Text = "root";
                Field(page, "Password:").Text = Controllers.Password;
                Field(page, "HA partner:").Text = "filer-a";
                ((ComboBox)Field(page, "Type:")).SelectedItem = ConnectionType.vFiler;
                Field(page, "vFiler parent:").Text = "filer-b";
                Assert.True(ConsoleHost.Ok(sheet));

                OcsrConfig config = Config();
                Controller c = config.GetController("vfiler-b1");
                Assert.Null(config.GetController("New Controller 2"));
                // All fields, plus the site, are compared in one array so a mismatch shows the
                // whole record.
                Assert.Equal(new object[] { "127.0.0.4", ManagementProtocol.HTTP, "root", Controllers.Password, "filer-a", ConnectionType.vFiler, "filer-b", "B" },
                    new object[] { c.ManagementAddress, c.Protocol, c.User, c.Password, c.Partner, c.ControllerType, c.VParent, config.GetSiteForController(c.Name).Name });
                Assert.Contains("vfiler-b1 Controller B", Rows(view));
            }
        }

        [Fact]
        public void NewControllerTakesTheFirstFreeNameAndCancelDiscardsIt()
        {
            using (new ClusterState())
            {
                Controllers.Configure();
                var snapIn = new SiteRecoveryManagerSnapIn();
                View view = ConsoleHost.ShowView(Scope(snapIn, "A"));
                PropertySheet first = NewController(view);
                // The first pending controller holds New Controller 2, so the second takes 3.
                // Cancelling the first removes only that one.
                Assert.Equal("New Controller 3", ((Node)NewController(view).SelectionObject).DisplayName);

                Assert.True(ConsoleHost.Cancel(first));
                Assert.Equal(new[] { "filer-a", "filer-b", "New Controller 3" }, Config().Controllers.Select(c => c.Name));
                Assert.Equal(new[] { "filer-a Controller A", "New Controller 3 Controller A", Host + " ClusterNode A" }, Rows(view));
            }
        }

        [Fact]
        public void ControllerPageKeepsTheSheetOpenOnBadEntries()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                var snapIn = new SiteRecoveryManagerSnapIn();
                View view = ConsoleHost.ShowView(snapIn.RootNode);
                ConsoleHost.SelectResults((MmcListView)view, Row(view, "filer-a"));
                PropertySheet sheet = ConsoleHost.CreatePropertySheet(view);
                PropertyPage page = sheet.Pages.Single();
                // Each of these fails Apply and writes nothing: an empty name, a name that matches
                // filer-b regardless of case, and a blank address.
                Field(page, "Name:").Text = "";
                Assert.False(ConsoleHost.Apply(sheet));
                Field(page, "Name:").Text = "FILER-B";
                Assert.False(ConsoleHost.Apply(sheet));
                Field(page, "Name:").Text = "filer-a";
                Field(page, "Management address:").Text = " ";
                Assert.False(ConsoleHost.Apply(sheet));
                Assert.Equal("127.0.0.2", Config().GetController("filer-a").ManagementAddress);

                // Apply writes what the checks let through; OK also wants the controller to answer.
                Field(page, "Management address:").Text = "127.0.0.2";
                Field(page, "Password:").Text = "wrong";
                Assert.True(ConsoleHost.Apply(sheet));
                Assert.Equal("wrong", Config().GetController("filer-a").Password);
                // Dirty is set again after the Apply so OK processes the page, which then fails on
                // the wrong password.
                page.Dirty = true;
                Assert.False(ConsoleHost.Ok(sheet));
            }
        }

        [Fact]
        public void DeleteRemovesASiteOrAControllerOnlyWhenConfirmed()
        {
            using (new ClusterState())
            {
                Controllers.Configure();
                var snapIn = new SiteRecoveryManagerSnapIn();
                View view = ConsoleHost.ShowView(Scope(snapIn, "A"));
                ConsoleHost.SelectResults((MmcListView)view, Row(view, "filer-a"));
                // Answering No to both delete confirmations leaves both sites and both
                // controllers.
                ConsoleHost.ShowDialogHandler = dialog => DialogResult.No;
                ConsoleHost.Delete(view);
                ConsoleHost.Delete(Scope(snapIn, "B"));
                Assert.Equal(new[] { "A", "B" }, Config().Sites.Select(s => s.Name));
                Assert.Equal(new[] { "filer-a", "filer-b" }, Config().Controllers.Select(c => c.Name));

                ConsoleHost.ShowDialogHandler = dialog => DialogResult.Yes;
                // With Yes, filer-a leaves the configuration and site B is deleted, yet filer-b,
                // which was in B, stays a controller. The tree drops B, and site A's view drops
                // filer-a.
                ConsoleHost.Delete(view);
                ConsoleHost.Delete(Scope(snapIn, "B"));
                Assert.Equal(new[] { "A" }, Config().Sites.Select(s => s.Name));
                Assert.Equal(new[] { "filer-b" }, Config().Controllers.Select(c => c.Name));
                Assert.Equal(new[] { "Mirror Resources", "A" }, Names(snapIn));
                Assert.Equal(new[] { Host + " ClusterNode A" }, Rows(view));
            }
        }

        [Fact]
        public void PastingRowsOnASiteMovesThemThere()
        {
            using (new ClusterState())
            {
                Controllers.Configure();
                var snapIn = new SiteRecoveryManagerSnapIn();
                View siteA = ConsoleHost.ShowView(Scope(snapIn, "A"));
                View siteB = ConsoleHost.ShowView(Scope(snapIn, "B"));
                // Each row is selected in site A's view and pasted on B's scope node. Paste
                // returns true when the move happens.
                foreach (string row in new[] { "filer-a", Host })
                {
                    ConsoleHost.SelectResults((MmcListView)siteA, Row(siteA, row));
                    Assert.True(ConsoleHost.Paste(Scope(snapIn, "B"), siteA));
                }
                Assert.Empty(Rows(siteA));
                Assert.Equal("B", Config().GetSiteForController("filer-a").Name);
                Assert.Equal("B", Config().GetSiteForNode(Host).Name);

                // Site B's view shows the moved rows only after its Refresh action. Names are
                // sorted on both sides so only membership is compared.
                ConsoleHost.DoAction(siteB, Find(siteB.ActionsPaneItems, "Refresh"));
                Assert.Equal(new[] { "filer-a", "filer-b", Host, "node-b" }.OrderBy(n => n), ((MmcListView)siteB).ResultNodes.Select(r => r.DisplayName).OrderBy(n => n));
            }
        }

        [Fact]
        public void AControllerRenamedOnItsPageIsPastedUnderItsNewName()
        {
            using (new ClusterState())
            {
                Controllers.Configure();
                var snapIn = new SiteRecoveryManagerSnapIn();
                View view = ConsoleHost.ShowView(Scope(snapIn, "B"));
                PropertySheet sheet = NewController(view);
                Field(sheet.Pages.Single(), "Name:").Text = "filer-c";
                Field(sheet.Pages.Single(), "Management address:").Text = "127.0.0.5";
                // The placeholder name is changed and applied, so the paste below carries the new
                // name, filer-c, into site A.
                Assert.True(ConsoleHost.Apply(sheet));

                Assert.True(ConsoleHost.Paste(Scope(snapIn, "A"), view));
                Assert.Equal(new[] { "filer-a", "filer-c" }, Config().GetSite("A").Controllers);
            }
        }

        [Fact]
        public void RootPagesSaveTheFailoverLimitAndShowTheVersion()
        {
            using (new ClusterState())
            {
                var snapIn = new SiteRecoveryManagerSnapIn();
                // Masking the verbs lets the check pass whatever other verbs are enabled.
                Assert.Equal(StandardVerbs.Properties, snapIn.RootNode.EnabledStandardVerbs & StandardVerbs.Properties);
                PropertySheet sheet = ConsoleHost.CreatePropertySheet(snapIn.RootNode);
                // Page 0 holds the failover-limit slider, starting at 1440; page 1 shows the
                // assembly's version.
                var rpo = sheet.Pages[0].Control.Controls.OfType<TrackBar>().Single();
                Assert.Equal(1440, rpo.Value);
                Assert.Contains("Version " + typeof(SiteRecoveryManagerSnapIn).Assembly.GetName().Version, sheet.Pages[1].Control.Text);

                // A value of 30 is stored as 30. A value of 1440, applied through OK after the
                // page is marked dirty again, is stored as int.MaxValue.
                rpo.Value = 30;
                Assert.True(ConsoleHost.Apply(sheet));
                Assert.Equal(30, Config().MetroClusterRpoMinutes);
                rpo.Value = 1440;
                sheet.Pages[0].Dirty = true;
                Assert.True(ConsoleHost.Ok(sheet));
                Assert.Equal(int.MaxValue, Config().MetroClusterRpoMinutes);
            }
        }

        private static OcsrConfig Config()
        {
            // A new loader each time reads what was persisted, not an object the snap-in holds.
            return new ClusterRegistryConfigLoader().LoadConfig();
        }

        private static IEnumerable<string> Names(SnapIn snapIn)
        {
            return snapIn.RootNode.Children.Select(n => n.DisplayName);
        }

        private static ScopeNode Scope(SnapIn snapIn, string name)
        {
            return snapIn.RootNode.Children.Single(n => n.DisplayName == name);
        }

        private static IEnumerable<string> Rows(View view)
        {
            // ToList fixes the row texts when they are taken, even if the view changes later.
            return ((MmcListView)view).ResultNodes.Select(r => string.Join(" ", new[] { r.DisplayName }.Concat(r.SubItemDisplayNames))).ToList();
        }

        private static ResultNode Row(View view, string name)
        {
            return ((MmcListView)view).ResultNodes.Single(r => r.DisplayName == name);
        }

        private static MmcAction Find(IEnumerable<MmcAction> actions, string name)
        {
            return actions.Single(a => a.DisplayName == name);
        }

        /// <summary>
        /// Answers the name prompt with this name and OK.
        /// </summary>
        private static Func<object, DialogResult> Answer(string name)
        {
            return dialog =>
            {
                ((Form)dialog).Controls.OfType<TextBox>().Single().Text = name;
                return DialogResult.OK;
            };
        }

        /// <summary>
        /// The New Controller action, and the sheet it opens for the new controller.
        /// </summary>
        private static PropertySheet NewController(View view)
        {
            PropertySheet sheet = null;
            Action<PropertySheet> opened = s => sheet = s;
            // The sheet arrives through PropertySheetRequested during DoAction. The handler is
            // removed afterwards, and null comes back if no sheet opened.
            ConsoleHost.PropertySheetRequested += opened;
            ConsoleHost.DoAction(view, Find(view.ActionsPaneItems, "New Controller"));
            ConsoleHost.PropertySheetRequested -= opened;
            return sheet;
        }

        /// <summary>
        /// The entry that follows the label with this text on a page.
        /// </summary>
        private static Control Field(PropertyPage page, string label)
        {
            var controls = page.Control.Controls.Cast<Control>().ToList();
            // This relies on each entry being added to the page right after its label.
            return controls[controls.FindIndex(c => c.Text == label) + 1];
        }
    }
}
