// Stand-in for the Xamarin.CommunityToolkit.Helpers namespace (package not served here): the project
// only imports it.
namespace Xamarin.CommunityToolkit.Helpers
{
    internal static class NamespaceAnchor
    {
    }
}
