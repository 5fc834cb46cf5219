/*
 * Builds a SnapMirrorModel from two storage paths. It loads the configuration, finds the local
 * node's site, and makes whichever path has its controller on that site the local path, whatever
 * the argument order. Controllers are created for both paths, plus a partner controller only when
 * one is configured, differs from the local controller, and sits on the same site. The schedule
 * string is parsed only when non-empty, and the RPO is passed through unchanged.
 */
using ValriVik.ClusterResource.Config;

namespace ValriVik.ClusterResource.SnapMirror
{
    public class SnapMirrorModelFactory : ISnapMirrorModelFactory
    {
        private readonly IConfigLoader _configLoader;
        private readonly StorageControllerFactory _controllerFactory;
        private readonly SnapMirrorScheduleInterpreter _scheduleInterpreter;

        public SnapMirrorModelFactory(IConfigLoader configLoader, StorageControllerFactory controllerFactory, SnapMirrorScheduleInterpreter scheduleInterpreter)
        {
            _configLoader = configLoader;
            _controllerFactory = controllerFactory;
            _scheduleInterpreter = scheduleInterpreter;
        }

        /// <summary>
        /// Example: if path1's controller is on a remote site and path2's is local, the paths are
        /// swapped. When both are on the local site, path1 stays local.
        /// </summary>
        public ISnapMirrorModel BuildModel(string path1, string path2, string scheduleString, int rpo, string localNode)
        {
            var config = _configLoader.LoadConfig();

            // Get the site name from our local node
            var localSite = config.GetSiteForNode(localNode);
            if (localSite == null)
            {
                throw new System.ApplicationException("No site configured for host " + localNode);
            }

            // Unprocessed paths from the input
            var p1In = new StoragePath(path1);
            var p2In = new StoragePath(path2);

            // Translated paths
            StoragePath p1;
            StoragePath p2;

            // Determine which controller belongs to this site
            if (localSite.ContainsController(p1In.Controller))
            {
                p1 = p1In;
                p2 = p2In;
            }
            else if (localSite.ContainsController(p2In.Controller))
            {
                p1 = p2In;
                p2 = p1In;
            }
            else
            {
                throw new System.ApplicationException(string.Format("Neither controller {0} or {1} is defined for site {2}",
                    p1In.Controller, p2In.Controller, localSite.Name));
            }

            // Setup the controller on the local site
            var local = CreateController(config, p1);

            // Setup the controller on the remote site
            var remote = CreateController(config, p2);

            // Setup the partner of our local controller
            IStorageController localPartner = null;
            // Cannot be null here, because CreateController for p1 has already thrown on a missing
            // entry.
            var localController = config.GetController(p1.Controller);
            if (!string.IsNullOrEmpty(localController.Partner) && localController.Name != localController.Partner)
            {
                var partner = config.GetController(localController.Partner);
                // A partner on another site is left out, so GetPartnerStatus would report
                // NotAvailable.
                if (partner != null && config.GetSiteForController(localController.Partner) == config.GetSiteForController(localController.Name))
                {
                    localPartner = _controllerFactory.CreateController(partner);
                }
            }

            // Then parse the schedule
            var schedule = string.IsNullOrEmpty(scheduleString) ? null : _scheduleInterpreter.FromString(scheduleString);

            return new SnapMirrorModel
            {
                LocalPath = p1,
                RemotePath = p2,
                LocalController = local,
                RemoteController = remote,
                Schedule = schedule,
                LocalPartnerController = localPartner,
                RpoMinutes = rpo
            };
        }

        /// <summary>
        /// Throws ApplicationException when the path's controller has no configuration entry.
        /// </summary>
        private IStorageController CreateController(OcsrConfig config, StoragePath path)
        {
            var controllerConfig = config.GetController(path.Controller);
            if (controllerConfig == null)
            {
                throw new System.ApplicationException("Controller " + path.Controller + " is not configured");
            }

            return _controllerFactory.CreateController(controllerConfig);
        }
    }
}
