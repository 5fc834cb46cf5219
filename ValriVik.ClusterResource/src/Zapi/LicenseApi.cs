/*
 * Asks a controller for its license list and returns the service names of the entries that are
 * licensed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetApp.Ontapi.Filer.License;

namespace ValriVik.ClusterResource.Zapi {
    public class LicenseApi : ILicenseApi {
	private IStorageController _controller;

	public LicenseApi(IStorageController controller) {
	    _controller = controller;
	}

	public IList<String> GetActiveLicenses() {
	    LicenseListInfo request = new LicenseListInfo();
	    LicenseListInfoResult response = _controller.Invoke<LicenseListInfoResult>(request);
	    // A response with no list gives an empty list, and an entry whose IsLicensed is null
	    // counts as unlicensed.
	    if (response.Licenses == null) {
		return new List<string>();
	    }
	    var licenses = from lic in response.Licenses 
			   where lic.IsLicensed.GetValueOrDefault() 
			   select lic.Service;
	    return licenses.ToList();
	}
    }
}
