// Stand-in for the DynamicText asset's DynamicTextArcade namespace, written for this build from its callers: no DynamicText here.
namespace DynamicTextArcade {
	// src only `using`s this namespace and calls nothing in it; a namespace needs one type to exist.
	internal static class NamespaceMarker { }
}
