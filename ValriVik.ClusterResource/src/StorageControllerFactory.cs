/*
 * Creates storage controller clients either from explicit connection details or from a Controller
 * config entry; both methods are virtual and can be overridden to return other IStorageController
 * implementations.
 */
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.Zapi;
using NetApp.Ontapi.Filer.Ems;

namespace ValriVik.ClusterResource {
    public class StorageControllerFactory {

	public virtual IStorageController CreateController( string hostname, string username, string password, ManagementProtocol protocol) {
	    return new StorageController(hostname, username, password, protocol);
	}
	
	public virtual IStorageController CreateController(Controller config) {
	    return new StorageController(config.ManagementAddress, config.User, config.Password, config.Protocol);
	}
    }
}
