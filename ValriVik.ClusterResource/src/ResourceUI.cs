using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValriVik.ClusterResource
{
	/// <summary>
	/// Provides a base Windows.Forms user control that supports
	/// initializing a control based on a resource properties as
	/// well as support for saving values from the control back to the
	/// resource properties.
	/// </summary>
	public class ResourceUI: System.Windows.Forms.UserControl
	{
		/// <summary>
		/// The name of the resource being represented by the UI.
		/// </summary>
		protected string ResourceName { get; set; }
		/// <summary>
		/// The properties of the resource being represented by the UI.
		/// </summary>
		protected IDictionary<string, ResourceProperty> Properties { get; set; }
		// Shared instance of a crypto for encrypting and decrypting
		private ResourceCrypto crypto = new ResourceCrypto();

		/// <summary>
		/// Initialize the UI with the name and properties of a Resource.
		/// </summary>
		/// <param name="resourceName">Name of resource</param>
		/// <param name="properties">Dictionary of resource properties</param>
		public virtual void Initialize(string resourceName, IDictionary<string, ResourceProperty> properties) {
			// Holds the caller's dictionary itself, so the setters below change the resource's
			// properties directly.
			this.Properties = properties;
			this.ResourceName = resourceName;
		}

		/// <summary>
		/// Method for saving values in the UI back to resource properties.
		/// </summary>
		public virtual void SaveValues() {
			// The base version only shows a message and saves nothing; subclasses replace it.
			MessageBox.Show("This Resource Control must implement SaveValues()");
		}

		/// <summary>
		/// Sets the text value of a textbox control from a Resource property.
		/// </summary>
		/// <param name="box">Textbox to set</param>
		/// <param name="key">Resource property key and Textbox name</param>
		protected void SetTextBox(TextBox box, string key) {
			// A missing key leaves the textbox as it is.
			if (Properties.ContainsKey(key)) {
				box.Text = Properties[key].Value;
			}
		}

		/// <summary>
		/// Sets the text value of a textbox control from a secured (encrypted) Resource property.
		/// </summary>
		/// <param name="box">Textbox to set</param>
		/// <param name="key">Resource property key and Textbox name</param>
		protected void SetSecureText(TextBox box, string key) {
			// Empty values are skipped so decryption is only tried on stored data.
			if (Properties.ContainsKey(key) && !string.IsNullOrEmpty(Properties[key].Value)) {
				box.Text = crypto.ToClearText(Properties[key].Value);
			}
		}

		/// <summary>
		/// Sets the `Checked' property of a CheckBox control from a Resource property.
		/// </summary>
		/// <param name="box">Checkbox to set</param>
		/// <param name="key">Resource property key</param>
		/// <param name="defaultValue">Value to use if the property holds no value.</param>
		protected void SetCheckBox(CheckBox box, string key, bool defaultValue=false) {
			if (!Properties.ContainsKey(key)) {
				return;
			}
			bool boolValue = defaultValue;
			if (!string.IsNullOrEmpty(Properties[key].Value)) {
				// bool.Parse accepts only "True" or "False" in any case; any other text throws.
				boolValue = bool.Parse(Properties[key].Value);
			}
			box.Checked = boolValue;
		}

		/// <summary>
		/// Sets a Resource property to the secured (encrypted) form of a value.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to set for the property.</param>
		protected void SetSecureProperty(string key, string value) {
			this.SetProperty(key, crypto.ToSecureText(value));
		}

		/// <summary>
		/// Sets a Resource property value.
		/// </summary>
		/// <param name="key">The property key.</param>
		/// <param name="value">The value to set for the property.</param>
		protected void SetProperty(string key, string value) {
			if (!Properties.ContainsKey(key)) {
				// A new entry is added only for an unknown key; an existing entry object is
				// updated in place.
				Properties[key] = new ResourceProperty { Name = key, Value = value };
			} else {
				Properties[key].Value = value;
			}
		}
	}
}
