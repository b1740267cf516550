// Stand-in for two of the vendor's SDKs, the network tunnel (MaryTunnel) and service discovery
// (Discovery): the game's scripts import their namespaces and call nothing in them, so each holds
// only a marker that makes the namespace exist.
namespace MaryTunnel
{
    internal static class Namespace
    {
    }
}

namespace Discovery
{
    internal static class Namespace
    {
    }
}
