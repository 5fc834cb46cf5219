/*
 * Wraps the aggregate list request: GetAggregates sends an AggrListInfo through the controller and
 * returns the response's Aggregates list unchanged.
 */
using System.Collections.Generic;
using NetApp.Ontapi.Filer.Aggr73;
using ValriVik.ClusterResource;

namespace ValriVik.ClusterResource.Zapi {
    public class AggregateApi : IAggregateApi {

	private IStorageController _controller;

	public AggregateApi(IStorageController controller) {
	    _controller = controller;
	}

	public IList<AggrInfo> GetAggregates() {
	    AggrListInfo request = new AggrListInfo();
	    AggrListInfoResult response = _controller.Invoke<AggrListInfoResult>(request);
	    return response.Aggregates;
	}
    }
}
