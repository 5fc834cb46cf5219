// Plays the cluster's property sheet for one resource of the stand-in cluster, the part the native
// Cluster Administrator extension (ValriVik.CR.DisksPage) played: the resource type's page on a tab, OK and Cancel.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource.PropertySheetExample
{
    public class ResourcePropertySheet : Form
    {
        private readonly HostUtilities.ClusApi.Resource _resource;
        private readonly IList<ClusterProperty> _clusterProperties;
        private readonly Dictionary<string, ResourceProperty> _properties;

        public ResourcePropertySheet(string resourceName)
        {
            _resource = (Cluster.Open() ?? throw new ApplicationException("No cluster is running: OCSR_CLUSTER_STATE names no state file"))
                .GetResource(resourceName) ?? throw new ApplicationException("No resource named " + resourceName);
            IResourceType type = ResourceStore.Instance.GetResourceType(_resource.TypeName)
                ?? throw new ApplicationException("No resource type " + _resource.TypeName);
            _clusterProperties = _resource.GetPrivateProperties();
            _properties = _clusterProperties.ToDictionary(p => p.Name, p => new ResourceProperty(p.Name, Convert.ToString(p.Value, CultureInfo.InvariantCulture)), StringComparer.OrdinalIgnoreCase);
            Page = type.GetUI();
            Page.Initialize(_resource.Name, _properties);

            Text = _resource.Name + " Properties";
            ClientSize = new Size(430, 410);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            var tab = new TabPage(type.GetUITitle());
            tab.Controls.Add(Page);
            var tabs = new TabControl { Location = Point.Empty, Size = new Size(430, 370) };
            tabs.TabPages.Add(tab);
            var ok = new Button { Text = "OK", Location = new Point(262, 378), CausesValidation = false };
            var cancel = new Button { Text = "Cancel", Location = new Point(344, 378), CausesValidation = false };
            ok.Click += (sender, e) => Ok();
            cancel.Click += (sender, e) => Close();
            Controls.AddRange(new Control[] { tabs, ok, cancel });
            CancelButton = cancel;
        }

        /// <summary>The resource type's page, as GetUI() made it.</summary>
        public ResourceUI Page { get; }

        /// <summary>
        /// Runs the page's validation; when it passes, the page saves its values and they are written
        /// to the cluster, and the sheet closes. Otherwise the sheet stays open and nothing is written.
        /// </summary>
        private void Ok()
        {
            if (!ValidateChildren(ValidationConstraints.Selectable))
            {
                return;
            }
            Page.SaveValues();
            foreach (ResourceProperty property in _properties.Values)
            {
                ClusterProperty clusterProperty = _clusterProperties.FirstOrDefault(p => p.Name == property.Name);
                if (clusterProperty == null)
                {
                    _clusterProperties.Add(clusterProperty = new ClusterProperty { Name = property.Name });
                }
                clusterProperty.Value = property.Value;
            }
            _resource.SetPrivateProperties(_clusterProperties);
            Close();
        }

        /// <summary>
        /// Closing validates nothing: Mono's Form calls this on every close, Cancel included; OK validates above.
        /// </summary>
        public override bool ValidateChildren() => true;

        /// <summary>
        /// PropertySheet [--screenshot file.png] "resource name": --screenshot shows the sheet, saves
        /// it as a PNG and exits.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            bool screenshot = args.Length > 2 && args[0] == "--screenshot";
            if (args.Length != (screenshot ? 3 : 1))
            {
                Console.Error.WriteLine("usage: PropertySheet [--screenshot file.png] <resource name>");
                return 2;
            }
            var sheet = new ResourcePropertySheet(args[args.Length - 1]);
            if (screenshot)
            {
                sheet.Shown += (sender, e) =>
                {
                    Application.DoEvents();
                    using (var bitmap = new Bitmap(sheet.ClientSize.Width, sheet.ClientSize.Height))
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(sheet.PointToScreen(Point.Empty), Point.Empty, sheet.ClientSize);
                        bitmap.Save(args[1], ImageFormat.Png);
                    }
                    sheet.Close();
                };
            }
            Application.Run(sheet);
            return 0;
        }
    }
}
