// Stand-in for Path-o-logical Games' assets' namespace, written for this build from its callers: no PathologicalGames asset here.
namespace PathologicalGames {
	// src only `using`s this namespace and calls nothing in it; a namespace needs one type to exist.
	internal static class NamespaceMarker { }
}
