/*
 * Declares the model for a MetroCluster pair. It holds the primary and secondary controllers both
 * as objects and by name, along with the checks and steps used for a disaster takeover. The
 * factory builds a model from the primary controller's name and a host service.
 */
using System;

namespace ValriVik.ClusterResource.MetroCluster
{
    public interface IMetroClusterModel
    {
        IStorageController PrimaryController { get; set; }
        String PrimaryControllerName { get; set; }

        IStorageController SecondaryController { get; set; }
        String SecondaryControllerName { get; set; }

        Boolean Terminating { get; set; }       

        Boolean IsPrimaryControllerAlive();
        Boolean IsDisaster();
        void ForceTakeover();
        void WaitForLuns();
        void WaitForTakeover();
        void SendCfodEmsWarning();
        void RestartFailedCsvs();
        DateTime ClusterUpTimestamp { get; set; }
        int MetroClusterRpoMinutes { get; set; }
    }

    public interface IMetroClusterModelFactory
    {
        IMetroClusterModel BuildModel(String primaryControllerName, IResourceHostService hostService);
    }
}
