/*
 * Checks whether two storage paths and a schedule string describe a usable SnapMirror pair, and
 * returns every problem as a message instead of throwing. It first parses the paths and the
 * schedule and reaches each controller. Any error at that stage ends the check early, because the
 * later steps call into both controllers and use the parsed objects. After that it checks that the
 * volumes exist and match in size, that the mirror relationship exists, that sync schedules do not
 * run between HA partners, and that the site layout in the loaded cluster configuration is valid.
 */
namespace ValriVik.ClusterResource.SnapMirror
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using ValriVik.ClusterResource.Config;
    using ValriVik.ClusterResource.Zapi;
    using Config = ValriVik.ClusterResource.Config;

    public class SnapMirrorValidator
    {
        private StorageControllerFactory _controllerFactory;
        private SnapMirrorControllerValidator _controllerValidator;
        private SnapMirrorScheduleInterpreter _scheduleInterpreter;
        private Config.ClusterRegistryConfigLoader _configLoader;

        public SnapMirrorValidator()
        {
            _scheduleInterpreter = new SnapMirrorScheduleInterpreter();
            _controllerFactory = new StorageControllerFactory();
            _controllerValidator = new SnapMirrorControllerValidator(_controllerFactory);
            _configLoader = new Config.ClusterRegistryConfigLoader();
        }

        /// <summary>
        /// Returns an empty list when every check passes. With notYetMirrored set, the destination
        /// volume checks and the lookup of an existing relationship are skipped.
        /// </summary>
        public IList<string> Validate(string path1, string path2, string scheduleString, bool notYetMirrored = false)
        {
            List<string> errorMessage = new List<string>();

            StoragePath pathObj1 = null;
            StoragePath pathObj2 = null;
            SnapMirrorSchedule sched = null;
            // The configuration is loaded on every call, not cached in the constructor, so
            // controller and site lookups see the current configuration.
            var config = _configLoader.LoadConfig();

            IStorageController controller1 = null;
            IStorageController controller2 = null;

            // Each parse runs through the private wrapper, so a failure leaves its variable null
            // and adds a message instead of aborting the remaining parses.
            Validate(errorMessage, () => { pathObj1 = new StoragePath(path1); });
            Validate(errorMessage, () => { pathObj2 = new StoragePath(path2); });
            Validate(errorMessage, () => { sched = _scheduleInterpreter.FromString(scheduleString); });

            //Require Sync replication if a sync schedule is provided
            if (sched != null)
            {
                if (sched.ScheduleType == SnapMirrorScheduleType.Sync ||
                    sched.ScheduleType == SnapMirrorScheduleType.SemiSync)
                {
                    // This is set before ValidateController runs below, so both controller checks
                    // see the sync requirement.
                    _controllerValidator.RequireSyncReplication = true;
                }
            }
            if (pathObj1 != null)
            {
                var controller = config.GetController(pathObj1.Controller);
                if (controller == null)
                {
                    errorMessage.Add(ControllerNotDefined(pathObj1.Controller));
                }
                else
                {
                    // The controller object is kept for the later volume, mirror and system calls.
                    controller1 = _controllerFactory.CreateController(controller);
                    var error = _controllerValidator.ValidateController(controller1);
                    if (!string.IsNullOrEmpty(error))
                    {
                        errorMessage.Add(error);
                    }
                }
            }

            if (pathObj2 != null)
            {
                var controller = config.GetController(pathObj2.Controller);
                if (controller == null)
                {
                    errorMessage.Add(ControllerNotDefined(pathObj2.Controller));
                }
                else
                {
                    controller2 = _controllerFactory.CreateController(controller);

                    var error = _controllerValidator.ValidateController(controller2);
                    if (!string.IsNullOrEmpty(error))
                    {
                        errorMessage.Add(error);
                    }
                }
            }

            //If there were any connection errors, return early.
            //Most errors in the list are ApplicationExceptions which indicate problems connecting to the controller.
            if (errorMessage.Count > 0)
            {
                // A path object or controller is assigned only on a path that adds no message, so
                // reaching the code below means every one of them was assigned.
                return errorMessage;
            }

            ValidateVolumeExistenceAndSizes(errorMessage, pathObj1, controller1, pathObj2, controller2, notYetMirrored);

            if (!notYetMirrored)
            {
                // The relationship is looked up through the source controller only. A null status
                // means no relationship from path 1 to path 2 is known.
                var status = controller1.SnapMirror.GetStatusForRelationship(pathObj1.FullPath, pathObj2.FullPath);
                if (status == null)
                {
                    errorMessage.Add(NotMirrored(pathObj1.FullPath, pathObj2.FullPath));
                }
            }
            //Verify that Sync not being run against ha partners
            if( sched.ScheduleType != SnapMirrorScheduleType.Async 
                && controller1.System.GetSystemInfo().PartnerSystemName.ToLower() == pathObj2.Controller.ToLower()) 
            {
                // Reached for Sync and SemiSync schedules when the source controller's HA partner
                // name equals the destination controller name, with both names lowered so case
                // does not matter.
                errorMessage.Add(SyncHaPartners());
            }

            
            // Each site check adds its own message, so one call can report, for example, an
            // unassigned controller together with an empty node list at the other site.
            Config.Site site1 = config.GetSiteForController(pathObj1.Controller);
            if (site1 == null) { errorMessage.Add(NoSiteDefined(pathObj1.Controller)); }
            Config.Site site2 = config.GetSiteForController(pathObj2.Controller);
            if(site2 == null) { errorMessage.Add(NoSiteDefined(pathObj2.Controller)); }
            // The site1 null test stops two unassigned controllers from counting as sharing a
            // site.
            if(site1 != null && site1 == site2) { errorMessage.Add(SameSite(pathObj1.Controller, pathObj2.Controller, site1.Name)); }
            if(site1 != null && site1.Nodes.Count == 0) { errorMessage.Add(NoClusterNodes(site1.Name)); }
            if (site2 != null && site2.Nodes.Count == 0) { errorMessage.Add(NoClusterNodes(site2.Name)); }
  
            return errorMessage;
        }

        internal static string NoClusterNodes(string site)
        {
            return string.Format("There are no cluster nodes defined at site {0}", site);
        }

        internal static string SameSite(string controller1, string controller2, string site)
        {
            return string.Format("Controller {0} and {1} are both defined at the same site {2}", 
                controller1, controller2, site);
        }

        internal static string NoSiteDefined(string controllerName)
        {
            return string.Format("Controller {0} is not assigned to a site", controllerName);
        }

        internal static string ControllerNotDefined(string controller)
        {
            return string.Format("Controller {0} is not defined", controller);
        }

        /// <summary>
        /// ApplicationException messages are passed through unchanged. Any other exception is
        /// reported with the prefix that UnexpectedError adds.
        /// </summary>
        private void Validate(IList<string> errors, Action validateAction)
        {
            try
            {
                validateAction.Invoke();
            }
            catch (ApplicationException ex)
            {
                errors.Add(ex.Message);
            }
            catch (Exception ex)
            {
                errors.Add(UnexpectedError(ex));
            }
        }

        private static string UnexpectedError(Exception ex)
        {
            return string.Format("Unexpected validation error: {0}", ex.Message);
        }

        /// <summary>
        /// A missing volume leaves its size at 0, which turns off the size comparison. Example:
        /// sizes 100 and 100 pass, 100 and 200 add a mismatch, and a missing source with a
        /// destination of 200 adds only the not-exists message.
        /// </summary>
        private void ValidateVolumeExistenceAndSizes(List<string> errors, StoragePath path1, IStorageController controller1, StoragePath path2, IStorageController controller2, bool notYetMirrored)
        {
            long size1 = 0;
            long size2 = 0;

            try
            {
                // Only the volume-does-not-exist error is caught here. Any other exception from
                // GetVolumeSize propagates out of Validate.
                size1 = controller1.Volume.GetVolumeSize(path1.Volume);
            }
            catch (NetApp.Ontapi.ErrnoException.EVOLUMEDOESNOTEXIST)
            {
                errors.Add(VolumeDoesntExist(path1.FullPath));
            }

            if (notYetMirrored)
            {
                return;
            }

            try
            {
                size2 = controller2.Volume.GetVolumeSize(path2.Volume);
            }
            catch (NetApp.Ontapi.ErrnoException.EVOLUMEDOESNOTEXIST)
            {
                errors.Add(VolumeDoesntExist(path2.FullPath));
            }

            if (size1 > 0 && size2 > 0 && size1 != size2)
            {
                errors.Add(SizeMismatch(path1.FullPath, path2.FullPath));
            }
        }

        private static string SizeMismatch(string path1, string path2)
        {
            return string.Format("Volumes {0} and {1} must have exactly the same size.", path1, path2);
        }

        private static string VolumeDoesntExist(string volumeName)
        {
            return string.Format("Volume {0} does not exist", volumeName);
        }

        private static string SyncHaPartners()
        {
            return "Sync & Semi-Sync SnapMirror are not allowed between HA partners";
        }

        private string NotMirrored(string path1, string path2)
        {
            return string.Format("No mirror exists between {0} and {1}", path1, path2);
        }
    }
}
