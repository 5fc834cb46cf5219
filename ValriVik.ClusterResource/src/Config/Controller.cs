/*
 * Holds one controller's settings, read once from its configuration node on construction and
 * written back through each property setter. Values are matched by a trimmed, lower-case key.
 * Unknown keys are ignored, and values that cannot be parsed fall back to defaults rather than
 * failing the load. The password is kept in memory as clear text but stored in the node only in
 * the form produced by the shared ResourceCrypto. Each setter writes the node before updating its
 * field.
 */
using System;
using System.Collections.Generic;
using NetApp.Ontapi;

namespace ValriVik.ClusterResource.Config
{
    public class Controller
    {
        private const string USER_KEY = "user";
        private const string PASS_KEY = "password";
        private const string PARTNER_KEY = "hapartner";
        private const string MGMT_ADDRESS_KEY = "managementaddress";
        private const string PROTOCOL_KEY = "managementprotocol";
        private const string CLUSTER_UP_TIMESTAMP_KEY = "clusteruptimestamp";
        private const string CONTROLLER_TYPE_KEY = "connectiontype";
        private const string VPARENT_KEY = "vparent";

        /// <summary>
        /// One crypto instance is shared by all controllers. A password stored by the Password
        /// setter through ToSecureText is read back in the constructor through ToClearText.
        /// </summary>
        private static ResourceCrypto _crypto = new ResourceCrypto();

        private IConfigNode _configNode;

        private string _user;
        private string _password;
        private string _partner;
        private string _managementAddress;
        private ConnectionType _controllerType;
        private string _vParent;

        private ManagementProtocol _protocol = ManagementProtocol.Auto;
        private DateTime _clusterUpTimestamp = DateTime.MinValue;

        /// <summary>
        /// The name is kept as given. If two stored keys differ only in case or surrounding spaces,
        /// whichever GetValues yields last wins.
        /// </summary>
        public Controller(string name, IConfigNode controllerNode)
        {
            _configNode = controllerNode;
            Name = name;

            foreach (KeyValuePair<string, string> kvp in _configNode.GetValues())
            {
                switch (kvp.Key.Trim().ToLower())
                {
                    case USER_KEY:
                        _user = kvp.Value;
                        break;
                    case PASS_KEY:
                        // Only a FormatException from decryption is swallowed, which leaves
                        // Password null; any other exception aborts construction.
                        try
                        {
                            _password = _crypto.ToClearText(kvp.Value);
                        }
                        catch (FormatException)
                        {
                            // ignore if the password is corrupted or missing
                        }
                        break;
                    case PARTNER_KEY:
                        _partner = kvp.Value;
                        break;
                    case MGMT_ADDRESS_KEY:
                        _managementAddress = kvp.Value;
                        break;
                    case PROTOCOL_KEY:
                        _protocol = ParseProtocol(kvp.Value);
                        break;
                    case CLUSTER_UP_TIMESTAMP_KEY:
                        // TryParse uses the current culture, as does the "G" format the setter
                        // writes, so a value written under another culture may fail here and
                        // become MinValue.
                        if (!DateTime.TryParse(kvp.Value, out _clusterUpTimestamp))
                        {
                            _clusterUpTimestamp = DateTime.MinValue;
                        }
                        break;
                    case CONTROLLER_TYPE_KEY:
                        _controllerType = ParseConnectionType(kvp.Value);
                        break;
                    case VPARENT_KEY:
                        _vParent = kvp.Value;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the name of this controller
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the user name needed to log onto the controller
        /// </summary>
        public string User
        {
            get
            {
                return _user;
            }
            // The node is written first, so if SetValue throws, the field keeps its old value;
            // every setter below follows the same order.
            set
            {
                _configNode.SetValue(USER_KEY, value);
                _user = value;
            }
        }

        /// <summary>
        /// gets or sets the password needed to log onto the controller
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // Only the encrypted form is persisted, while the field keeps the clear text that
                // the getter returns.
                string encrypted = _crypto.ToSecureText(value);
                _configNode.SetValue(PASS_KEY, encrypted);
                _password = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the controller's HA partner
        /// </summary>
        public string Partner
        {
            get
            {
                return _partner;
            }
            set
            {
                _configNode.SetValue(PARTNER_KEY, value);
                _partner = value;
            }
        }

        /// <summary>
        /// Gets or sets the address used to manage the controller
        /// </summary>
        public string ManagementAddress
        {
            get
            {
                return _managementAddress;
            }
            set
            {
                _configNode.SetValue(MGMT_ADDRESS_KEY, value);
                _managementAddress = value;
            }
        }

        /// <summary>
        /// Gets or sets the protocol to use to communicate with the controller
        /// </summary>
        public ManagementProtocol Protocol
        {
            get
            {
                return _protocol;
            }
            set
            {
                // Stored as the enum name, which ParseProtocol reads back case-insensitively.
                _configNode.SetValue(PROTOCOL_KEY, value.ToString());
                _protocol = value;
            }
        }

        /// <summary>
        /// Gets or sets the config-note's assertion that the cluster coordinator was up at this time
        /// </summary>
        public DateTime ClusterUpTimestamp
        {
            get
            {
                return _clusterUpTimestamp;
            }
            set
            {
                // The "G" pattern stops at whole seconds, so a stored time of 10:15:30.750 is read
                // back as 10:15:30.
                _configNode.SetValue(CLUSTER_UP_TIMESTAMP_KEY, value.ToString("G"));
                _clusterUpTimestamp = value;
            }
        }

        public ConnectionType ControllerType
        {
            get
            {
                return _controllerType;
            }
            set
            {
                _configNode.SetValue(CONTROLLER_TYPE_KEY, value.ToString());
                _controllerType = value;
            }
        }

        public string VParent
        {
            get
            {
                return _vParent;
            }
            set
            {
                _configNode.SetValue(VPARENT_KEY, value);
                _vParent = value;
            }
        }

        /// <summary>
        /// Matching ignores case. A null, empty or unknown value, or any other parse failure,
        /// yields Auto, which is also the field's initial value.
        /// </summary>
        private static ManagementProtocol ParseProtocol(string value)
        {
            try
            {
                return (ManagementProtocol)Enum.Parse(typeof(ManagementProtocol), value, true);
            }
            catch
            {
                return ManagementProtocol.Auto;
            }
        }

        /// <summary>
        /// Same fallback as ParseProtocol, but to the enum's default value, which is also what the
        /// field holds when the key is absent.
        /// </summary>
        private ConnectionType ParseConnectionType(string value)
        {
            try
            {
                return (ConnectionType)Enum.Parse(typeof(ConnectionType), value, true);
            }
            catch
            {
                return default(ConnectionType);
            }
        }

    }
}
