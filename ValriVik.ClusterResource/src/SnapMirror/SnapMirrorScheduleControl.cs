/*
 * Lets a user pick a SnapMirror replication schedule from a list of presets or type a custom one,
 * with an optional maximum transfer rate, and returns the choice as a SnapMirrorSchedule or as its
 * string form. The combo box selection drives the two text boxes: SelectedIndexChanged copies a
 * preset's schedule string into ScheduleStringBox and turns each box on or off. Reading Value
 * parses ScheduleStringBox through the interpreter. Setting Value picks the first listed item
 * whose schedule string is a prefix of the schedule's text. EnableSyncMode decides whether the
 * Sync and SemiSync presets are listed, and edits to either text box raise ScheduleChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.SnapMirror
{
    public partial class SnapMirrorScheduleControl : UserControl
    {
        /// <summary>
        /// A combo box entry. A null ScheduleString marks the Custom entry, whose schedule the user
        /// types in.
        /// </summary>
        private class ScheduleItem
        {
            public SnapMirrorScheduleType ScheduleType;
            public string Description;
            public string ScheduleString;

            /// <summary>
            /// The ComboBox shows each item through ToString, so the user sees Description.
            /// </summary>
            public override string ToString()
            {
                return this.Description;
            }
        }
        /// <summary>
        /// Starts false, so the constructor lists only the Async presets.
        /// </summary>
        private bool _enableSync;
        /// <summary>
        /// Starts as an empty handler, so the handlers can raise it without a null check.
        /// </summary>
        [Browsable(true)]
        public event EventHandler ScheduleChanged = (a, b) => { };

        /// <summary>
        /// Used only with the full list, where index 1 is "Semi-Synchronous".
        /// </summary>
        private int _defaultSyncIndex = 1;
        /// <summary>
        /// Used only with the Async-only list (Every 5, 10, 15, 30 Minutes, Hourly, Manual,
        /// Custom), where index 5 is "Manual".
        /// </summary>
        private int _defaultAsyncIndex = 5;
        /// <summary>
        /// The order matters because the Value setter takes the first prefix match, and Custom must
        /// stay last to catch everything else.
        /// </summary>
        private List<ScheduleItem> _items = new List<ScheduleItem>()
        {
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Sync,
                Description = "Synchronous",
                ScheduleString = "sync"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.SemiSync,
                Description = "Semi-Synchronous",
                ScheduleString = "semi-sync"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Async,
                Description = "Every 5 Minutes",
                ScheduleString = "0-55/5 * * *"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Async,
                Description = "Every 10 Minutes",
                ScheduleString = "0-50/10 * * *"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Async,
                Description = "Every 15 Minutes",
                ScheduleString = "0,15,30,45 * * *"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Async,
                Description = "Every 30 Minutes",
                ScheduleString = "0,30 * * *"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Async,
                Description = "Hourly",
                ScheduleString = "0 * * *"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Async,
                Description = "Manual (Managed by SnapDrive/SnapManager)",
                ScheduleString = "- - - -"
            },
            new ScheduleItem()
            {
                ScheduleType = SnapMirrorScheduleType.Async,
                Description = "Custom",
                ScheduleString = null
            }
        };
        private SnapMirrorScheduleInterpreter _interpreter = new SnapMirrorScheduleInterpreter();

        public SnapMirrorScheduleControl()
        {
            InitializeComponent();
            // No item is selected yet, so Value reads as null until a value is set or
            // EnableSyncMode changes.
            SetItems();
        }

        /// <summary>
        /// Rebuilds the list, which drops the current selection. Callers must select something
        /// again afterward.
        /// </summary>
        private void SetItems()
        {
            ScheduleChooser.Items.Clear();
            if (_enableSync)
            {
                ScheduleChooser.Items.AddRange(_items.ToArray());
            }
            else
            {
                var items = _items.Where(i => i.ScheduleType == SnapMirrorScheduleType.Async).ToArray();
                ScheduleChooser.Items.AddRange(items);
            }
        }

        [Browsable(true)]
        public bool EnableSyncMode
        {
            get
            {
                return _enableSync;
            }
            set
            {
                // Returning early for an unchanged value avoids resetting the user's selection to
                // the default.
                if (_enableSync == value)
                {
                    return;
                }
                _enableSync = value;
                SetItems();
                SelectDefault();
            }
        }

        public string StringValue
        {
            get
            {
                var schedule = Value;
                if (schedule == null)
                {
                    return null;
                }
                else
                {
                    // The text comes from SnapMirrorSchedule.ToString, the same text the setter
                    // below hands to the interpreter.
                    return schedule.ToString();
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.Value = null;
                    return;
                }

                // There is no try/catch here, so anything FromString throws reaches the caller.
                Value = _interpreter.FromString(value);
            }
        }

        public SnapMirrorSchedule Value
        {
            get
            {
                ScheduleItem item = (ScheduleItem)ScheduleChooser.SelectedItem;
                if (item == null)
                {
                    return null;
                }
                // For Async this object is replaced by the parsed one, so only the Sync and
                // SemiSync paths return the type set here.
                var schedule = new SnapMirrorSchedule();
                schedule.ScheduleType = item.ScheduleType;
                if (item.ScheduleType == SnapMirrorScheduleType.SemiSync ||
                    item.ScheduleType == SnapMirrorScheduleType.Sync)
                {
                    return schedule;
                }
                try
                {
                    // This parses the box text, not item.ScheduleString. For presets the box holds
                    // the preset text, written in SelectedIndexChanged.
                    schedule = _interpreter.FromString(ScheduleStringBox.Text);
                    if (!string.IsNullOrEmpty(MaxTransferRateBox.Text))
                    {
                        // The box is in kbps and is scaled by 1024, so "100" gives 102400. A bad
                        // or overflowing number lands in the catch below.
                        schedule.MaxTransferRate = Convert.ToInt64(MaxTransferRateBox.Text) * 1024;
                    }
                }
                catch(Exception)
                {
                    // Any parse or conversion failure makes Value null rather than a partial
                    // schedule.
                    schedule = null;
                }

                return schedule;
            }
            set
            {
                if (value == null)
                {
                    SelectDefault();
                    return;
                }
                var valueStr = value.ToString();
                ScheduleItem item = null;

                foreach (ScheduleItem candidate in ScheduleChooser.Items)
                {
                    // This is a prefix test, so text after the preset string in valueStr still
                    // matches. For example, "0,30 * * *" fails the 5, 10 and 15 minute presets and
                    // matches "Every 30 Minutes".
                    if (candidate.ScheduleString == null || valueStr.StartsWith(candidate.ScheduleString))
                    {
                        // Changing the selection raises SelectedIndexChanged, which fills
                        // ScheduleStringBox for preset items.
                        ScheduleChooser.SelectedItem = candidate;
                        item = candidate;
                        break;
                    }
                }
                // Custom, last in the list, takes a schedule that no listed preset is a prefix of.
                if (item == null)
                {
                    SelectDefault();
                    return;
                }
                if (item.ScheduleString == null)
                {
                    // Only Custom needs the schedule text written in, since presets supply their
                    // own.
                    ScheduleStringBox.Text = value.ScheduleString();
                }
                // A null MaxTransferRate compares false here and clears the box. Integer division
                // undoes the getter's scaling, so 102400 gives "100" and 1500 gives "1".
                if (value.MaxTransferRate > 0)
                {                    
                    MaxTransferRateBox.Text = (value.MaxTransferRate.Value / 1024).ToString();
                }
                else
                {                    
                    MaxTransferRateBox.Text = "";
                }
            }
        }

        private void SelectDefault()
        {
            // Setting SelectedIndex raises SelectedIndexChanged, so the text boxes follow the
            // default item.
            if (_enableSync)
            {
                ScheduleChooser.SelectedIndex = _defaultSyncIndex;
            }
            else
            {
                ScheduleChooser.SelectedIndex = _defaultAsyncIndex;
            }
        }

        private void ScheduleChooser_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = (ScheduleItem)ScheduleChooser.SelectedItem;
            if (item == null)
            {
                ScheduleStringBox.Text = string.Empty;
                ScheduleStringBox.Enabled = false;
                MaxTransferRateBox.Text = string.Empty;
                MaxTransferRateBox.Enabled = false;
                ScheduleChanged(this, null);
                return;
            }

            // Sync and SemiSync take neither a custom schedule nor a rate.
            if (item.ScheduleType != SnapMirrorScheduleType.Async)
            {
                ScheduleStringBox.Enabled = false;
                MaxTransferRateBox.Enabled = false;
            }
            else
            {
                MaxTransferRateBox.Enabled = true;
            }
            // Sync items also have strings, so the disabled box shows "sync" or "semi-sync".
            // ScheduleChanged comes from this path only through ScheduleStringBox's TextChanged,
            // when the written text differs from what the box held.
            if (!string.IsNullOrEmpty(item.ScheduleString))
            {
                ScheduleStringBox.Enabled = false;
                ScheduleStringBox.Text = item.ScheduleString;
            }
            else
            {
                // Custom keeps whatever text the box already held, so the user edits from the last
                // schedule.
                ScheduleStringBox.Enabled = true;
            }
        }

        private void MaxTransferRateBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters pass, so Backspace still works. Other keys are dropped before
            // they reach the box.
            if (!char.IsNumber(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        private void ScheduleStringBox_TextChanged(object sender, EventArgs e)
        {
            ScheduleChanged(this, null);
        }

        private void MaxTransferRateBox_TextChanged(object sender, EventArgs e)
        {
            ScheduleChanged(this, null);
        }
    }
}
