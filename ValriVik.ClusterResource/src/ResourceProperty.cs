/*
 * Holds one named string value; Clone makes a shallow member-wise copy, so both copies share the
 * same string references.
 */
using ValriVik.HostUtilities.ClusApi;

namespace ValriVik.ClusterResource {
    public class ResourceProperty {

	public string Name { get; set; }
	public string Value { get; set; }

	public ResourceProperty() { }

	public ResourceProperty(string name, string value) {
	    Name = name;
	    Value = value;
	}

	public ResourceProperty Clone() {
	    return (ResourceProperty)MemberwiseClone();
	}

    }

}
