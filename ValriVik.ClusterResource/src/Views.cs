/// <summary>
/// Namespaces that files import but no type of this assembly lives in yet.
/// </summary>
namespace ValriVik.ClusterResource.Views
{
}

namespace ValriVik.ClusterResource.Properties
{
}

namespace ValriVik.PowerShell.SnapIns.Cmdlet
{
}
