// Stand-in for the Prime31/threading namespaces the network manager only names in `using` lines.
// A namespace only reaches another assembly through a type, hence one internal marker in each.
namespace P31RestKit { internal static class Marker { } }
namespace RestKit.Network { internal static class Marker { } }
namespace ThreadingForUnity { internal static class Marker { } }
