/*
 * Lays out a column of labelled inputs for one controller. The inputs are loaded from the cluster
 * registry configuration when the page shows, checked before apply, and written back to the
 * controller found in a freshly loaded configuration. Any edit marks the owning page dirty and
 * enables the parent box only for the vFiler connection type. _controllerName keeps the name as
 * loaded, so the controller can still be found after the name box changes. RefreshData must run
 * before CanApplyChanges or UpdateData, which rely on that name.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using NetApp.Ontapi;
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// A controller's settings on its property page: name, management address and protocol,
    /// credentials, HA partner, and type with a vFiler's parent controller.
    /// </summary>
    public class ControllerPropertiesControl : UserControl
    {
        private readonly ControllerPropertyPage _page;
        private readonly TextBox _name = new TextBox(), _address = new TextBox(), _user = new TextBox();
        private readonly TextBox _password = new TextBox { UseSystemPasswordChar = true };
        private readonly ComboBox _protocol = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox _type = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox _partner = new ComboBox(), _parent = new ComboBox();
        private readonly Label _problem = new Label { ForeColor = Color.Red, Location = new Point(12, 222), Size = new Size(318, 40) };
        /// <summary>
        /// The key for configuration lookups while _name holds unsaved edits.
        /// </summary>
        private string _controllerName;

        public ControllerPropertiesControl(ControllerPropertyPage page)
        {
            _page = page;
            // Enum values go in as boxed items, so SelectedItem casts straight back to the enum
            // type.
            _protocol.Items.AddRange(Enum.GetValues(typeof(ManagementProtocol)).Cast<object>().ToArray());
            _type.Items.AddRange(Enum.GetValues(typeof(ConnectionType)).Cast<object>().ToArray());
            // Rows start at y 12 and step 26 pixels. Labels sit at x 12, 3 pixels lower; inputs
            // sit at x 140, 200 wide. The eighth row lands at y 194, leaving the problem label at
            // 222 below it.
            int y = 12;
            foreach (var field in new[] { Tuple.Create("Name:", (Control)_name), Tuple.Create("Management address:", (Control)_address),
                Tuple.Create("Protocol:", (Control)_protocol), Tuple.Create("User:", (Control)_user), Tuple.Create("Password:", (Control)_password),
                Tuple.Create("HA partner:", (Control)_partner), Tuple.Create("Type:", (Control)_type), Tuple.Create("vFiler parent:", (Control)_parent) })
            {
                Controls.Add(new Label { Text = field.Item1, Location = new Point(12, y + 3), AutoSize = true });
                field.Item2.Location = new Point(140, y);
                field.Item2.Width = 200;
                // TextChanged on every input, combo boxes included, marks the page dirty; the two
                // drop-down lists also get SelectedIndexChanged below.
                field.Item2.TextChanged += Edited;
                Controls.Add(field.Item2);
                y += 26;
            }
            _protocol.SelectedIndexChanged += Edited;
            _type.SelectedIndexChanged += Edited;
            Controls.Add(_problem);
            Size = new Size(342, 270);
        }

        /// <summary>
        /// Shows the node's controller as the configuration has it now.
        /// </summary>
        public void RefreshData(ResultNode node)
        {
            OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();
            Controller controller = config.GetController(node.DisplayName);
            // Partner and parent candidates are every other controller, by name. Both combo boxes
            // stay editable, so they also accept names that aren't listed.
            var others = config.Controllers.Where(c => c != controller).Select(c => (object)c.Name).ToArray();
            _partner.Items.Clear();
            _partner.Items.AddRange(others);
            _parent.Items.Clear();
            _parent.Items.AddRange(others);
            _controllerName = controller.Name;
            _name.Text = controller.Name;
            _address.Text = controller.ManagementAddress;
            _protocol.SelectedItem = controller.Protocol;
            _user.Text = controller.User;
            _password.Text = controller.Password;
            _partner.Text = controller.Partner;
            _type.SelectedItem = controller.ControllerType;
            _parent.Text = controller.VParent;
            _problem.Text = "";
            // Filling the inputs fires Edited and sets Dirty, so Dirty is cleared last.
            _page.Dirty = false;
        }

        /// <summary>
        /// Checks the entries and shows what is wrong; from OK (closing the sheet) also that the
        /// controller answers with them, as Test-OcsrController does. False keeps the sheet open.
        /// </summary>
        public bool CanApplyChanges(bool closing)
        {
            OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();
            string name = _name.Text.Trim();
            // Checks run in order and stop at the first problem: an empty name, a changed name
            // that already exists, an empty address, then on closing the live check. A change of
            // case only is not treated as a clash. The validator must return null when the
            // controller answers.
            string problem = name.Length == 0 ? "Enter the controller's name."
                : !name.Equals(_controllerName, StringComparison.OrdinalIgnoreCase) && config.GetController(name) != null ? "Controller " + name + " already exists."
                : _address.Text.Trim().Length == 0 ? "Enter the controller's management address."
                : closing ? new ControllerValidator(new StorageControllerFactory()).ValidateControllerInfo(_address.Text.Trim(), _user.Text, _password.Text, (ManagementProtocol)_protocol.SelectedItem)
                : null;
            _problem.Text = problem ?? "";
            return problem == null;
        }

        /// <summary>
        /// Writes the entries to the controller. A new name makes the controller again under that
        /// name in the same site, since the configuration has no rename.
        /// </summary>
        public bool UpdateData(ResultNode node)
        {
            // Works on a fresh load, and finds the controller by its old name, since the name box
            // may hold a new one.
            OcsrConfig config = new ClusterRegistryConfigLoader().LoadConfig();
            string name = _name.Text.Trim();
            Controller controller = config.GetController(_controllerName);
            // Compared case-sensitively, so a case-only change also recreates the controller. The
            // site is read before the delete removes the controller.
            if (name != controller.Name)
            {
                Site site = config.GetSiteForController(controller.Name);
                config.DeleteController(controller.Name);
                controller = config.CreateController(name);
                // A controller that belonged to no site stays without one.
                if (site != null)
                {
                    config.MoveControllerToSite(name, site.Name);
                }
            }
            controller.ManagementAddress = _address.Text.Trim();
            controller.Protocol = (ManagementProtocol)_protocol.SelectedItem;
            controller.User = _user.Text;
            controller.Password = _password.Text;
            controller.Partner = _partner.Text.Trim();
            controller.ControllerType = (ConnectionType)_type.SelectedItem;
            // A disabled parent box, meaning any type but vFiler, stores an empty parent and
            // clears the old value.
            controller.VParent = _parent.Enabled ? _parent.Text.Trim() : "";
            // Compares the node's current label with the new name, so the reselection below runs
            // only when the row's text changes.
            bool renamed = node.DisplayName != name;
            node.DisplayName = _controllerName = name;
            if (renamed)
            {
                // The selection's shared data carries the row's name; selecting the row again
                // gives it the new one.
                node.SendSelectionRequest(false);
                node.SendSelectionRequest(true);
            }
            _page.Dirty = false;
            return true;
        }

        private void Edited(object sender, EventArgs e)
        {
            // The static Equals boxes the enum and handles a null SelectedItem, which gives false.
            _parent.Enabled = Equals(_type.SelectedItem, ConnectionType.vFiler);
            _page.Dirty = true;
        }
    }
}
