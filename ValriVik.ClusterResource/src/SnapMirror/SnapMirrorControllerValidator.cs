/*
 * Mirror-specific rules for the general controller validator: it names the API capabilities a
 * controller must offer, adds no advanced check of its own, and reports which required licenses
 * are missing. The mirror license is always required; the sync license is required only when
 * RequireSyncReplication is true at the time ValidateLicenses runs.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValriVik.ClusterResource.SnapMirror
{
    public class SnapMirrorControllerValidator : ControllerValidator
    {
        private bool _requireSyncReplication;

        public SnapMirrorControllerValidator(StorageControllerFactory factory)
            : base(factory)
        {
        }

        protected override IList<string> AdvancedCapabilities
        {
            get
            {
                // A new array is built on every read.
                return new[]
                {
                    "igroup-list-info",
                    "lun-list-info",
                    "lun-online",
                    "lun-map",
                    "lun-unmap",
                    "snapmirror-initialize",
                    "snapmirror-break",
                    "snapmirror-quiesce",
                    "snapmirror-resync",
                    "snapmirror-update",
                    "volume-restrict",
                    "volume-list-info",
                    "volume-create",
                    "volume-size"
                };
            }
        }
        internal override string DoAdvancedValidation(IStorageController controller)
        {
            // No extra checks beyond the base validator; null is returned for every controller.
            return null;
        }

        protected override IList<string> ValidateLicenses(IStorageController controller)
        {
            var required = new List<string>
            {
                "snapmirror"
            };
            if (RequireSyncReplication)
            {
                required.Add("snapmirror_sync");
            }
            var active = controller.License.GetActiveLicenses();
            // Except gives the distinct required names not among the active ones, using
            // case-sensitive matching. Example: active {"snapmirror"} with the sync flag set gives
            // ["snapmirror_sync"]; an empty list means nothing is missing.
            var missing = required.Except(active).ToList();
            return missing;
        }

        // This setting is kind of a hack to get the validator to check for the sync license, which isn't normally required
        public bool RequireSyncReplication
        {
            // False by default; only affects license checks that run after it is set.
            get { return _requireSyncReplication; }
            set { _requireSyncReplication = value; }
        }
    }
}
