/// <summary>
/// Namespaces that files import but no type of this assembly lives in yet.
/// </summary>
namespace ValriVik.ClusterResource.Views
{
}
