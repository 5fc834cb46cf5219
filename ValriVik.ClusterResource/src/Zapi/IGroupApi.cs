/*
 * Wraps the initiator group list request: GetIGroups sends an IgroupListInfo through the
 * controller and returns the response's InitiatorGroups list unchanged.
 */
using System.Collections.Generic;
using NetApp.Ontapi.Filer.Igroup;
using NetApp.Ontapi.Filer.Lun;
using ValriVik.ClusterResource;

namespace ValriVik.ClusterResource.Zapi {
    public class IGroupApi : IIGroupApi {
	
	private IStorageController _controller;
	
	public IGroupApi(IStorageController controller) {
	    _controller = controller;
	}

	public IList<InitiatorGroupInfo> GetIGroups() {
	    IgroupListInfo request = new IgroupListInfo();
	    IgroupListInfoResult response = _controller.Invoke<IgroupListInfoResult>(request);
	    return response.InitiatorGroups;
	}
    }
}
