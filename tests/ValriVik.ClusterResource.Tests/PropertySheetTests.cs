/*
 * Opens ResourcePropertySheet for a MetroCluster and a SnapMirror resource and reads the values it
 * loaded into its named controls. It then edits those controls as a user would, presses the
 * sheet's buttons, and reads the resource's private properties back from the cluster to see what
 * was written. Each test builds its cluster under a ClusterState and calls Controllers.Reset and
 * Controllers.Configure before opening a sheet, so every sheet starts from the same resources and
 * controllers. Find locates a control by name anywhere on the page, and Property reads one private
 * property as a string. Click presses a button while a timer closes and records every message box
 * the press shows, which is how failed checks are observed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.PropertySheetExample;
using ValriVik.HostUtilities.ClusApi;
using Xunit;

namespace ValriVik.ClusterResource.Tests
{
    /// <summary>
    /// Both resource pages in the property-sheet example, edited through their own controls.
    /// </summary>
    public class PropertySheetTests
    {
        private const string MetroCluster = "MetroCluster Resource 1";
        private const string SnapMirror = "SnapMirror Resource 1";

        [Fact]
        public void SnapMirrorPageShowsAndSavesPresetsSliderAndPreferredOwners()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                var sheet = Open(SnapMirror);
                Assert.Equal("SnapMirror", sheet.Page.Parent.Text);
                Assert.Equal("filer-a:smvol", Find<TextBox>(sheet, "Path1Box").Text);
                Assert.Equal("filer-b:smvol_mirror", Find<TextBox>(sheet, "Path2Box").Text);
                Assert.Equal("Hourly", Find<ComboBox>(sheet, "ScheduleChooser").Text);
                Assert.Equal(60, Find<TrackBar>(sheet, "RpoTrackBar").Value);
                Assert.Equal("Only if mirror is less than 60 minutes old.", Find<Label>(sheet, "RpoLabel").Text);
                Assert.True(Find<CheckBox>(sheet, "SetPreferredOwnersBox").Checked);

                // Choosing a preset writes its four schedule fields and appends the rate as kbs=,
                // so Every 15 Minutes with a rate of 100 is saved as "0,15,30,45 * * * kbs=100".
                Find<ComboBox>(sheet, "ScheduleChooser").Text = "Every 15 Minutes";
                Find<TextBox>(sheet, "MaxTransferRateBox").Text = "100";
                // The slider's top value 1440 is not stored as 1440: the assertion below expects
                // int.MaxValue, while the next test shows 0 stored as 0.
                Find<TrackBar>(sheet, "RpoTrackBar").Value = 1440;
                Find<CheckBox>(sheet, "SetPreferredOwnersBox").Checked = false;
                // An empty list means OK raised no message box. The sheet then hides, which
                // Visible checks, and it has already written the properties.
                Assert.Empty(Click(sheet, "OK"));
                Assert.False(sheet.Visible);
                Assert.Equal("0,15,30,45 * * * kbs=100", Property(SnapMirror, "Schedule"));
                Assert.Equal(int.MaxValue.ToString(), Property(SnapMirror, "RPOMinutes"));
                Assert.Equal("False", Property(SnapMirror, "SetPreferredOwners"));
            }
        }

        [Fact]
        public void SnapMirrorPageKeepsAndEditsACustomSchedule()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                // This schedule matches no preset. The chooser shows Custom, the text box gets the
                // four schedule fields and the rate box gets the number after kbs=, and saving
                // joins them back as "fields kbs=rate".
                Cluster.Open().GetResource(SnapMirror).SetPrivateProperty("Schedule", "5 2 * * kbs=50");
                var sheet = Open(SnapMirror);
                Assert.Equal("Custom", Find<ComboBox>(sheet, "ScheduleChooser").Text);
                Assert.Equal("5 2 * *", Find<TextBox>(sheet, "ScheduleStringBox").Text);
                Assert.Equal("50", Find<TextBox>(sheet, "MaxTransferRateBox").Text);

                Find<TextBox>(sheet, "ScheduleStringBox").Text = "30 2 * 1,15";
                Find<TrackBar>(sheet, "RpoTrackBar").Value = 0;
                Assert.Empty(Click(sheet, "OK"));
                Assert.Equal("30 2 * 1,15 kbs=50", Property(SnapMirror, "Schedule"));
                Assert.Equal("0", Property(SnapMirror, "RPOMinutes"));
            }
        }

        [Fact]
        public void MetroClusterPageShowsAndSavesControllerAndFlags()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                Controllers.Configure();
                var sheet = Open(MetroCluster);
                Assert.Equal("MetroCluster", sheet.Page.Parent.Text);
                var primary = Find<ComboBox>(sheet, "PrimaryControllerBox");
                // The primary chooser lists the configured controllers, filer-a before filer-b.
                Assert.Equal(new object[] { "filer-a", "filer-b" }, primary.Items.Cast<object>());
                Assert.Equal("filer-a", primary.Text);
                Assert.False(Find<CheckBox>(sheet, "RestartCsvsBox").Checked);
                Assert.True(Find<CheckBox>(sheet, "SetPreferredOwnersBox").Checked);

                primary.Text = "filer-b";
                Find<CheckBox>(sheet, "RestartCsvsBox").Checked = true;
                Find<CheckBox>(sheet, "SetPreferredOwnersBox").Checked = false;
                Assert.Empty(Click(sheet, "OK"));
                Assert.False(sheet.Visible);
                Assert.Equal("filer-b", Property(MetroCluster, "Primary Controller"));
                Assert.Equal("True", Property(MetroCluster, "Restart Failed CSVs"));
                Assert.Equal("False", Property(MetroCluster, "SetPreferredOwners"));
            }
        }

        [Fact]
        public void FailedValidationKeepsTheSheetOpenAndSavesNothing()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                OcsrConfig config = Controllers.Configure();
                // With filer-b's user changed to limited, pressing OK with Restart Failed CSVs
                // checked yields exactly one message box and the sheet stays open. Cancel then
                // closes it without writing the flag.
                config.GetController("filer-b").User = "limited";
                var sheet = Open(MetroCluster);
                Find<CheckBox>(sheet, "RestartCsvsBox").Checked = true;
                Assert.Contains("lacks the capabilities", Click(sheet, "OK").Single());
                Assert.True(sheet.Visible);
                Assert.Empty(Click(sheet, "Cancel"));
                Assert.False(sheet.Visible);
                Assert.Equal("False", Property(MetroCluster, "Restart Failed CSVs"));

                // The user is set back before the SnapMirror part, so only the path checks can
                // fail there: an empty path gives the generic message, and a path to a volume
                // filer-b lacks names that volume.
                config.GetController("filer-b").User = "ocsr";
                sheet = Open(SnapMirror);
                Find<TextBox>(sheet, "Path2Box").Text = "";
                Assert.Contains("One or more values are missing or incorrect.", Click(sheet, "OK").Single());
                Find<TextBox>(sheet, "Path2Box").Text = "filer-b:nothere";
                Assert.Contains("Volume filer-b:nothere does not exist", Click(sheet, "OK").Single());
                Assert.True(sheet.Visible);
                // Close, unlike OK, writes nothing, so StoragePath2 keeps its original value.
                sheet.Close();
                Assert.Equal("filer-b:smvol_mirror", Property(SnapMirror, "StoragePath2"));
            }
        }

        private static ResourcePropertySheet Open(string resource)
        {
            // Show makes the sheet visible, which is what the Visible assertions after OK and
            // Cancel compare against.
            var sheet = new ResourcePropertySheet(resource);
            sheet.Show();
            return sheet;
        }

        private static T Find<T>(ResourcePropertySheet sheet, string name) where T : Control
        {
            // The search covers nested containers too. Single fails the test unless exactly one
            // control of type T has that name.
            return sheet.Page.Controls.Find(name, true).OfType<T>().Single();
        }

        private static string Property(string resource, string name)
        {
            // The property name must match exactly, and the value is cast to string, so this only
            // suits properties stored as strings. A missing or duplicated name throws.
            return (string)Cluster.Open().GetResource(resource).GetPrivateProperties().Single(p => p.Name == name).Value;
        }

        /// <summary>
        /// Clicks the sheet's button; the texts of the message boxes it shows, each closed at once.
        /// </summary>
        private static List<string> Click(ResourcePropertySheet sheet, string button)
        {
            var shown = new List<string>();
            // A Windows Forms timer ticks on this thread. The box a button shows runs its own
            // message loop inside PerformClick, so ticks still arrive every 50 ms while the box is
            // up, close it, and let PerformClick return.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // Message boxes are found as open forms whose type is nested in MessageBox.
                    // The list is copied first because closing a box removes it from
                    // Application.OpenForms in the middle of the loop.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().DeclaringType == typeof(MessageBox)).ToList())
                    {
                        // The box's text is read from its private msgbox_text field before the box
                        // is closed.
                        shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                timer.Start();
                sheet.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            }
            // The using block has disposed the timer by now, so no tick outlives the click. The
            // texts come back in the order the boxes appeared.
            return shown;
        }
    }
}
